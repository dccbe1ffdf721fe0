// Stand-in for UnityEngine.Renderer, MeshRenderer, MeshFilter and LineRenderer: nothing is drawn; materials, meshes and points are held and given back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];
		private bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }

		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new[] { value };
				else
				{
					Material[] copy = (Material[])m_Materials.Clone();
					copy[0] = value;
					m_Materials = copy;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get => (Material[])m_Materials.Clone();
			set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
		}

		/// <summary>This renderer's own copy of its first material, made on first use, as in the engine.</summary>
		public Material material
		{
			get
			{
				Material[] all = materials;
				return all.Length > 0 ? all[0] : null;
			}
			set => sharedMaterial = value;
		}

		public Material[] materials
		{
			get
			{
				Material[] copy = (Material[])m_Materials.Clone();
				bool changed = false;
				for (int i = 0; i < copy.Length; i++)
				{
					if (copy[i] != null && !copy[i].ownedBy(this))
					{
						Material instance = new Material(copy[i]) { name = copy[i].name + " (Instance)" };
						instance.owner = this;
						copy[i] = instance;
						changed = true;
					}
				}
				if (changed)
					m_Materials = copy;
				return (Material[])m_Materials.Clone();
			}
			set => sharedMaterials = value;
		}

		/// <summary>World-space box around what the renderer draws.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		protected static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 e = local.extents;
			Bounds result = new Bounds(t.TransformPoint(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				result.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return result;
		}
	}

	public class MeshRenderer : Renderer
	{
		public bool isPartOfStaticBatch { get; set; }

		/// <summary>The mesh filter's mesh bounds in world space.</summary>
		public override Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
					return base.bounds;
				return WorldBounds(transform, filter.sharedMesh.bounds);
			}
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>This filter's own copy of its mesh, made on first use, as in the engine.</summary>
		public Mesh mesh
		{
			get
			{
				Mesh current = sharedMesh;
				if (current == null || !ReferenceEquals(current.owner, this))
				{
					current = current == null ? new Mesh() : Mesh.Copy(current);
					current.owner = this;
					sharedMesh = current;
				}
				return current;
			}
			set => sharedMesh = value;
		}
	}

	public sealed class LineRenderer : Renderer
	{
		private Vector3[] m_Positions = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public int numCornerVertices { get; set; }

		/// <summary>Growing keeps the points there and adds points at the origin; shrinking drops the last ones.</summary>
		public int positionCount
		{
			get => m_Positions.Length;
			set
			{
				Vector3[] resized = new Vector3[Math.Max(0, value)];
				Array.Copy(m_Positions, resized, Math.Min(m_Positions.Length, resized.Length));
				m_Positions = resized;
			}
		}

		/// <summary>Sets the first positionCount points from the array (no more than it holds).</summary>
		public void SetPositions(Vector3[] positions)
		{
			Vector3[] copy = (Vector3[])m_Positions.Clone();
			Array.Copy(positions, copy, Math.Min(positions.Length, copy.Length));
			m_Positions = copy;
		}

		/// <summary>Copies the points into the array; returns how many were copied.</summary>
		public int GetPositions(Vector3[] positions)
		{
			int count = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(m_Positions, positions, count);
			return count;
		}

		public override Bounds bounds
		{
			get
			{
				if (m_Positions.Length == 0)
					return base.bounds;
				Vector3 first = useWorldSpace ? m_Positions[0] : transform.TransformPoint(m_Positions[0]);
				Bounds b = new Bounds(first, Vector3.zero);
				foreach (Vector3 p in m_Positions)
					b.Encapsulate(useWorldSpace ? p : transform.TransformPoint(p));
				return b;
			}
		}
	}
}
