using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
	/// <summary>
	/// Opens the building's panel (made from uiPrefab) when the building is clicked; a panel
	/// already open is shown again instead of a second one.
	/// </summary>
	public class OpenContextBasedUIOnClick : BuildingBehaviour, IPointerClickHandler
	{
		public GameObject uiPrefab;

		public GameObject alreadyExistingUI;

		/// <summary>
		/// The panel module to show, e.g. the contracts tab; null for the default one.
		/// </summary>
		public BuildingPanelModule selectedModule;

		public void Open()
		{
			if (this.alreadyExistingUI != null)
			{
				this.alreadyExistingUI.SetActive(true);
				return;
			}
			if (this.uiPrefab != null)
			{
				this.alreadyExistingUI = Object.Instantiate<GameObject>(this.uiPrefab);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				this.Open();
			}
		}
	}
}
