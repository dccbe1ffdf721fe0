// Stands in for the Unity engine's Transform: position, rotation, scale and the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		private Vector3 localPos = Vector3.zero;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			// The product of scales is applied before the world rotation. This matches Unity's
			// matrix only while no rotated child sits under an ancestor with non-uniform scale.
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
		}

		private static Vector3 Divide(Vector3 v, Vector3 by)
		{
			return new Vector3(by.x == 0f ? 0f : v.x / by.x, by.y == 0f ? 0f : v.y / by.y, by.z == 0f ? 0f : v.z / by.z);
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>Moves this transform under <paramref name="newParent"/>, keeping its world placement when asked.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, parentTransform))
				return;
			for (Transform t = newParent; t != null; t = t.parentTransform)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Can't make a transform a child of itself.");
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			EngineLoop.ChangeHierarchy(gameObject, () =>
			{
				parentTransform?.children.Remove(this);
				parentTransform = newParent;
				newParent?.children.Add(this);
				if (worldPositionStays)
				{
					position = worldPos;
					rotation = worldRot;
					localScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
				}
			});
		}

		/// <summary>Puts this transform under a parent keeping its local values, without running any lifecycle.</summary>
		internal void Attach(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal void DetachFromParent()
		{
			parentTransform?.children.Remove(this);
			parentTransform = null;
		}

		public int GetSiblingIndex()
		{
			// A root transform always gives 0 here, while Unity gives its position among the
			// scene's root objects.
			return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		}

		/// <summary>Finds a descendant by name or by a '/'-separated path of names.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		/// <summary>Whether the transform's name, or its path ending, matches a GameObject.Find path.</summary>
		internal static bool MatchesPath(Transform t, string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.TrimStart('/').Split('/');
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != parts[i])
					return false;
				t = t.parentTransform;
			}
			return !rooted || t == null;
		}

		public IEnumerator GetEnumerator()
		{
			// This iterates a copy taken at the call, so reparenting children inside a foreach
			// still visits every original child. Unity's enumerator reads GetChild by index as it
			// goes, so it can skip children moved during the loop.
			return children.ToArray().GetEnumerator();
		}
	}
}
