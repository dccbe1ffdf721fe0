// Stands in for the Unity engine's GameObject: name, components, active state, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		/// <summary>Set on prefab templates built by the host: no lifecycle runs on them and Find skips them.</summary>
		internal bool isAsset;
		internal bool dontDestroyOnLoad;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Transform t = rect ? new RectTransform() : new Transform();
			t.gameObject = this;
			this.components.Add(t);
			EngineLoop.Register(this);
			foreach (Type type in components)
			{
				if (type != typeof(Transform) && type != typeof(RectTransform))
					AddComponent(type);
			}
		}

		public GameObject gameObject => this;

		public Transform transform => (Transform)components[0];

		/// <summary>
		/// Any int is kept as the layer in this stub, while Unity accepts only 0 to 31 and reports
		/// an error for other values.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf => active;

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return active && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		/// <summary>Whether the engine runs the lifecycle of this object's behaviours.</summary>
		internal bool IsLive => !isDestroyed && activeInHierarchy && !transform.root.gameObject.isAsset;

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			EngineLoop.ChangeHierarchy(this, () => active = value);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("Can't add component of type " + componentType);
			Component component = AddComponentQuietly(componentType);
			EngineLoop.ComponentAdded(component);
			return component;
		}

		/// <summary>Adds the component without running any of its lifecycle.</summary>
		internal Component AddComponentQuietly(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			SerializedFields.FillNulls(component);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		/// <summary>Sets the active flag without running any lifecycle.</summary>
		internal void SetActiveQuietly(bool value)
		{
			active = value;
		}

		/// <summary>
		/// A tag that is not defined just gives false here, while Unity also logs an error for it.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.isDestroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(type, list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in components)
			{
				if (!c.isDestroyed && c is T typed)
					results.Add(typed);
			}
		}

		internal void Collect(Type type, List<Component> into)
		{
			foreach (Component c in components)
			{
				if (!c.isDestroyed && type.IsInstanceOfType(c))
					into.Add(c);
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			results.Clear();
			foreach (Component c in list)
				results.Add((T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			Collect(type, into);
			foreach (Transform child in transform.children)
				child.gameObject.CollectInChildren(type, includeInactive, into);
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInParent(typeof(T), includeInactive);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInParent(type, includeInactive, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInParent(typeof(T), includeInactive, list);
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = (T)(object)list[i];
			return result;
		}

		internal void CollectInParent(Type type, bool includeInactive, List<Component> into)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
					t.gameObject.Collect(type, into);
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the named method on every behaviour of this object that has it.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		private bool Deliver(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c.isDestroyed || !(c is MonoBehaviour))
					continue;
				MethodInfo method = Messages.Find(c.GetType(), methodName, value);
				if (method == null)
					continue;
				received = true;
				object[] args = method.GetParameters().Length == 0 ? new object[0] : new[] { value };
				Messages.Invoke(c, method, args);
			}
			return received;
		}

		/// <summary>A GameObject with a mesh filter, renderer and collider; only the cube has a mesh and collider here.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			MeshFilter filter = go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Cube)
			{
				filter.sharedMesh = Primitives.Cube();
				go.AddComponent<BoxCollider>();
			}
			return go;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.IsLive && Transform.MatchesPath(go.transform, name))
					return go;
			}
			return null;
		}

	}
}
