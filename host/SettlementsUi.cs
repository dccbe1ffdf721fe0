using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The settlements' part of the game scene: the construction bar's headquarters entry
	/// (data/Settlements/HQConstructionBar), shown only while the bar's preHqAreaVisible holds, whose
	/// button starts placing the local player's headquarters as the scene's button event does, and
	/// the bar's button that relocates it.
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

			ConstructionBarViewModel constructionBar = Object.FindObjectOfType<ConstructionBarViewModel>();
			HQConstructionBarUIViewModel bar = Object.Instantiate(prefab, constructionBar.transform);
			bar.name = prefab.name;
			PreHqArea area = constructionBar.gameObject.AddComponent<PreHqArea>();
			area.area = bar.gameObject;
			var button = new GameObject("BuildHeadquarters").AddComponent<Button>();
			button.transform.SetParent(bar.transform, false);
			button.onClick.AddListener(bar.StartBuildMode);
			var relocate = new GameObject("RelocateHeadquarters").AddComponent<Button>();
			relocate.transform.SetParent(constructionBar.transform, false);
			relocate.onClick.AddListener(() => Player.localPlayer.hqRelocation.RelocateHq());
		}
	}

	/// <summary>
	/// The construction bar's area before the headquarters, bound as the scene binds it: active
	/// while the bar's preHqAreaVisible holds, once the bar is set up at world ready.
	/// </summary>
	public class PreHqArea : MonoBehaviour
	{
		public GameObject area;

		private void LateUpdate()
		{
			ConstructionBarViewModel constructionBar = GetComponent<ConstructionBarViewModel>();
			if (constructionBar.menu != null)
			{
				area.SetActive(constructionBar.preHqAreaVisible);
			}
		}
	}
}
