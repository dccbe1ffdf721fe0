// Stands in for the Unity engine's Component: a part of a GameObject that reaches its siblings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject owner;

		/// <summary>Lifecycle state kept by the engine loop.</summary>
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;

		public GameObject gameObject
		{
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform => owner?.transform;

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set
			{
				if (owner != null)
					owner.name = value;
				else
					base.name = value;
			}
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		public T GetComponent<T>() => owner.GetComponent<T>();

		public Component GetComponent(Type type) => owner.GetComponent(type);

		public T[] GetComponents<T>() => owner.GetComponents<T>();

		public Component[] GetComponents(Type type) => owner.GetComponents(type);

		public void GetComponents<T>(List<T> results) => owner.GetComponents(results);

		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

		public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

		public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

		public void GetComponentsInChildren<T>(List<T> results) => owner.GetComponentsInChildren(results);

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => owner.GetComponentsInChildren(includeInactive, results);

		public Component[] GetComponentsInChildren(Type type) => owner.GetComponentsInChildren(type);

		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => owner.GetComponentsInChildren(type, includeInactive);

		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

		public T[] GetComponentsInParent<T>() => owner.GetComponentsInParent<T>();

		public void SendMessage(string methodName, SendMessageOptions options) => owner.SendMessage(methodName, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
	}
}
