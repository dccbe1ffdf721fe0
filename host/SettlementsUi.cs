using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The settlements' part of the game scene: the construction bar's headquarters entry
	/// (data/Settlements/HQConstructionBar), whose button starts placing the local player's
	/// headquarters as the scene's button event does, and the button that relocates it.
	/// </summary>
	public static class SettlementsUi
	{
		public static void Build()
		{
			HQConstructionBarUIViewModel prefab = Resources.Load<HQConstructionBarUIViewModel>("Settlements/HQConstructionBar");
			if (!prefab)
			{
				throw new System.IO.FileNotFoundException("A scene object is missing: Settlements/HQConstructionBar");
			}

			HQConstructionBarUIViewModel bar = Object.Instantiate(prefab);
			bar.name = prefab.name;
			var button = new GameObject("BuildHeadquarters").AddComponent<Button>();
			button.transform.SetParent(bar.transform, false);
			button.onClick.AddListener(bar.StartBuildMode);
			var relocate = new GameObject("RelocateHeadquarters").AddComponent<Button>();
			relocate.transform.SetParent(bar.transform, false);
			relocate.onClick.AddListener(() => Player.localPlayer.hqRelocation.RelocateHq());
		}
	}
}
