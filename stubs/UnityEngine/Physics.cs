// Stand-in for UnityEngine.Physics, Collider, BoxCollider, MeshCollider and LayerMask: ray casts against the scene's colliders, computed for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// Layer names come from this fixed table, not from the project's settings as in Unity, so
		/// NameToLayer and GetMask know only these names.
		/// </summary>
		private static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			// The user layer of the project's settings that the game's code names.
			names[8] = "WorldPerfect";
		}

		private int m_Mask;

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		/// <summary>The layer's number, or -1 for a name no layer has.</summary>
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>World-space box around the collider.</summary>
		public abstract Bounds bounds { get; }

		/// <summary>Distance along the (unit) ray to the nearest surface point within maxDistance.</summary>
		internal abstract bool Intersect(Ray ray, float maxDistance, out RaycastHit hit);

		protected static Bounds WorldBounds(Transform t, IEnumerable<Vector3> localPoints)
		{
			bool first = true;
			Bounds b = new Bounds();
			foreach (Vector3 p in localPoints)
			{
				Vector3 w = t.TransformPoint(p);
				if (first)
				{
					b = new Bounds(w, Vector3.zero);
					first = false;
				}
				else
					b.Encapsulate(w);
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		private IEnumerable<Vector3> Corners()
		{
			Vector3 e = size * 0.5f;
			for (int i = 0; i < 8; i++)
				yield return center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
		}

		public override Bounds bounds => WorldBounds(transform, Corners());

		internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			float tMin = 0f;
			float tMax = maxDistance;
			int hitAxis = -1;
			float hitSign = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(d[axis]) < 1E-12f)
				{
					if (o[axis] < lo[axis] || o[axis] > hi[axis])
						return false;
					continue;
				}
				float t1 = (lo[axis] - o[axis]) / d[axis];
				float t2 = (hi[axis] - o[axis]) / d[axis];
				float sign = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					hitAxis = axis;
					hitSign = sign;
				}
				if (t2 < tMax)
					tMax = t2;
				if (tMin > tMax)
					return false;
			}
			if (hitAxis == -1)
				return false; // the ray starts inside the box: no hit, as in the engine
			Vector3 localNormal = Vector3.zero;
			localNormal[hitAxis] = hitSign;
			hit = new RaycastHit { point = ray.GetPoint(tMin), distance = tMin, normal = transform.TransformDirection(localNormal).normalized, collider = this };
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		public override Bounds bounds => sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : WorldBounds(transform, sharedMesh.vertices);

		internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (sharedMesh == null)
				return false;
			Vector3[] vertices = sharedMesh.vertices;
			int[] triangles = sharedMesh.triangles;
			float best = maxDistance;
			bool found = false;
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = transform.TransformPoint(vertices[triangles[i]]);
				Vector3 b = transform.TransformPoint(vertices[triangles[i + 1]]);
				Vector3 c = transform.TransformPoint(vertices[triangles[i + 2]]);
				// Hits both faces of each triangle, unlike Unity, where mesh colliders ignore back
				// faces unless Physics.queriesHitBackfaces is set.
				if (RayTriangle(ray, a, b, c, out float t) && t <= best)
				{
					best = t;
					found = true;
					hit = new RaycastHit { point = ray.GetPoint(t), distance = t, normal = Vector3.Cross(b - a, c - a).normalized, collider = this };
				}
			}
			return found;
		}

		private static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float t)
		{
			t = 0f;
			Vector3 e1 = b - a;
			Vector3 e2 = c - a;
			Vector3 p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1E-9f)
				return false;
			float inv = 1f / det;
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) * inv;
			if (u < 0f || u > 1f)
				return false;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(ray.direction, q) * inv;
			if (v < 0f || u + v > 1f)
				return false;
			t = Vector3.Dot(e2, q) * inv;
			return t >= 0f;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest hit of the ray on an enabled, non-trigger collider of an active object on a layer in layerMask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			float best = maxDistance;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				// Trigger colliders are always skipped, unlike Unity, where triggers are hit by
				// default through Physics.queriesHitTriggers.
				if (!collider.enabled || collider.isTrigger || (layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				if (collider.Intersect(ray, best, out RaycastHit hit) && hit.distance <= best)
				{
					best = hit.distance;
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}
}
