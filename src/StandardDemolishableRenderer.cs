/*
 * Highlights an object for demolition by giving every child renderer, inactive ones included, the
 * demolish material and remembering its old shared material. Disabling the highlight restores the
 * remembered materials and then forgets them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class StandardDemolishableRenderer : MonoBehaviour, IDemolishableRenderer
	{
		private Dictionary<Renderer, Material> _materialBackup = new Dictionary<Renderer, Material>();

		public void OnEnableHighlight()
		{
			Material demolishMaterial = DemolishBuildMode.instance.demolishMaterial;
			List<Renderer> set = ListPool<Renderer>.Get();
			gameObject.GetComponentsInChildren(true, set);

			foreach (Renderer renderer in set)
			{
				// Renderers already using the demolish material are skipped. A second enable
				// therefore keeps the original backup instead of recording the highlight material.
				if (!ReferenceEquals(renderer.sharedMaterial, demolishMaterial))
				{
					_materialBackup[renderer] = renderer.sharedMaterial;
					renderer.sharedMaterial = demolishMaterial;
				}
			}

			ListPool<Renderer>.Return(set);
		}

		public void OnDisableHighlight()
		{
			List<Renderer> set = ListPool<Renderer>.Get();
			gameObject.GetComponentsInChildren(true, set);

			foreach (Renderer renderer in set)
			{
				if (_materialBackup.TryGetValue(renderer, out Material material))
				{
					renderer.sharedMaterial = material;
				}
			}

			ListPool<Renderer>.Return(set);
			_materialBackup.Clear();
		}

		public void UpdateHighlightRenderer()
		{
			
		}
	}
}
