using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
	/// <summary>
	/// Opens the building's panel (a copy of ui, with the building as its context) when the building is clicked; a panel
	/// already open is shown again instead of a second one.
	/// </summary>
	public class OpenContextBasedUIOnClick : BuildingBehaviour, IPointerClickHandler
	{
		public ContextBasedUI ui;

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
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new ContextUIOpenEvent(this.alreadyExistingUI.GetComponent<ContextBasedUI>()));
				return;
			}
			if (this.ui != null)
			{
				ContextBasedUI instance = Object.Instantiate<ContextBasedUI>(this.ui);
				instance.context = base.gameObject;
				this.alreadyExistingUI = instance.gameObject;
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new ContextUIOpenEvent(instance));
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
