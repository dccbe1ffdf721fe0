// Stands in for the Unity engine's Instantiate: copies a GameObject tree with its components, or any other object.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private sealed class ByReference : IEqualityComparer<Object>
		{
			public bool Equals(Object x, Object y) => ReferenceEquals(x, y);

			public int GetHashCode(Object obj) => RuntimeHelpers.GetHashCode(obj);
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			return Clone(original, parent, worldPositionStays, null, null);
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source != null)
				return CloneTree(original, source, parent, worldPositionStays, position, rotation);
			if (original is ScriptableObject so)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				SerializedFields.CopyFields(so, copy, null, true);
				copy.name = so.name + "(Clone)";
				EngineLoop.ScriptableObjectCreated(copy);
				return copy;
			}
			Object clone = original.CloneShallow();
			SerializedFields.CopyFields(original, clone, null, true);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		private static Object CloneTree(Object original, GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ByReference());
			List<Component> sources = new List<Component>();
			GameObject root = CopyObject(source, map, sources);
			foreach (Component from in sources)
				SerializedFields.CopyFields(from, map[from], map, true);
			root.name = source.name + "(Clone)";
			if (parent != null)
				root.transform.Attach(parent);
			if (position.HasValue)
			{
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			else if (worldPositionStays)
			{
				root.transform.position = source.transform.position;
				root.transform.rotation = source.transform.rotation;
			}
			foreach (Component from in sources)
			{
				if (map[from] is MonoBehaviour b)
					EngineLoop.Track(b);
			}
			EngineLoop.ChangeHierarchy(root, () => { });
			return map[original];
		}

		/// <summary>Makes the object and its children with fresh components, noting each copy in the map; no script runs yet.</summary>
		private static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			copy.SetActiveQuietly(source.activeSelf);
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			Transform from = source.transform;
			Transform to = copy.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[from] = to;
			sources.Add(from);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.isDestroyed)
					continue;
				Component made = copy.AddComponentQuietly(c.GetType());
				if (c is Behaviour b)
					((Behaviour)made).SetEnabledQuietly(b.enabled);
				map[c] = made;
				sources.Add(c);
			}
			foreach (Transform child in from.children)
			{
				GameObject childCopy = CopyObject(child.gameObject, map, sources);
				childCopy.transform.Attach(to);
			}
			return copy;
		}
	}
}
