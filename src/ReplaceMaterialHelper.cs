using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Shows objects in another material for a while: remembers the materials it replaced and
	/// puts them back on RestoreAll.
	/// </summary>
	public class ReplaceMaterialHelper
	{
		private readonly Dictionary<Renderer, Material> _originals = new Dictionary<Renderer, Material>();

		public void ReplaceMaterial(GameObject target, Material material)
		{
			List<Renderer> renderers = ListPool<Renderer>.Get();
			target.GetComponentsInChildren(true, renderers);
			foreach (Renderer renderer in renderers)
			{
				// The first original is kept when an object is replaced twice.
				if (!_originals.ContainsKey(renderer))
				{
					_originals[renderer] = renderer.sharedMaterial;
				}
				renderer.sharedMaterial = material;
			}
			ListPool<Renderer>.Return(renderers);
		}

		/// <summary>
		/// Puts back every replaced material whose renderer still exists.
		/// </summary>
		public void RestoreAll()
		{
			foreach (KeyValuePair<Renderer, Material> original in _originals)
			{
				if (original.Key)
				{
					original.Key.sharedMaterial = original.Value;
				}
			}
			_originals.Clear();
		}
	}
}
