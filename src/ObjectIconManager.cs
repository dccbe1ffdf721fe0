/*
 * Places icons above target objects and keeps them there. CreateAndRegisterIcon takes an icon from
 * its prefab's pool, or instantiates one under a named layer holder, and records its target.
 * LateUpdate moves every registered icon to its target's position plus iconOffset. DestroyIcon
 * deactivates an icon and pushes it onto its prefab's pool. The same prefab must be passed to both
 * calls, since pools are keyed by prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Keeps icons over world objects: each icon sits under its layer's holder and follows its
	/// target every frame. Destroyed icons go back to a pool for their prefab.
	/// </summary>
	public class ObjectIconManager : ManagerBehaviour<ObjectIconManager>
	{
		public Vector3 iconOffset = new Vector3(0f, 2f, 0f);

		private readonly Dictionary<Component, GameObject> _targets = new Dictionary<Component, GameObject>();
		private readonly Dictionary<Component, Stack<Component>> _pools = new Dictionary<Component, Stack<Component>>();
		private readonly Dictionary<string, Transform> _layers = new Dictionary<string, Transform>();
		private readonly List<Component> _lost = new List<Component>();

		public T CreateAndRegisterIcon<T>(T prefab, GameObject target, string layer) where T : Component
		{
			T icon = null;
			if (_pools.TryGetValue(prefab, out Stack<Component> pool) && pool.Count > 0)
			{
				// A pooled icon keeps the parent it had when it was first made, so the layer
				// argument has no effect on this branch.
				icon = (T)pool.Pop();
				icon.gameObject.SetActive(true);
			}
			else
			{
				icon = Instantiate(prefab, GetLayer(layer));
			}
			_targets[icon] = target;
			icon.transform.position = target.transform.position + iconOffset;
			return icon;
		}

		public void DestroyIcon<T>(T icon, T prefab) where T : Component
		{
			_targets.Remove(icon);
			icon.gameObject.SetActive(false);
			if (!_pools.TryGetValue(prefab, out Stack<Component> pool))
			{
				pool = new Stack<Component>();
				_pools[prefab] = pool;
			}
			pool.Push(icon);
		}

		private Transform GetLayer(string layer)
		{
			// A holder destroyed elsewhere tests false and is rebuilt under this manager.
			if (!_layers.TryGetValue(layer, out Transform holder) || !holder)
			{
				holder = new GameObject(layer).transform;
				holder.SetParent(transform, false);
				_layers[layer] = holder;
			}
			return holder;
		}

		/// <summary>
		/// Icons whose target is gone are dropped.
		/// </summary>
		private void LateUpdate()
		{
			foreach (KeyValuePair<Component, GameObject> pair in _targets)
			{
				// Unity's bool test also catches destroyed objects. Removal waits until after the
				// loop, because the dictionary cannot change while it is being iterated.
				if (!pair.Value || !pair.Key)
				{
					_lost.Add(pair.Key);
					continue;
				}
				pair.Key.transform.position = pair.Value.transform.position + iconOffset;
			}
			foreach (Component icon in _lost)
			{
				_targets.Remove(icon);
				if (icon)
				{
					Destroy(icon.gameObject);
				}
			}
			_lost.Clear();
		}
	}
}
