using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Building panel module of the building's hand-set delivery destinations.
	/// </summary>
	public class DestinationsPanelViewModel : BuildingPanelModuleViewModel
	{
		/// <summary>
		/// The slot the player is choosing a destination for, or null.
		/// </summary>
		public ManualDestinationSlot selectingSlot { get; private set; }

		public void BeginDestinationSelection(ManualDestinationSlot slot)
		{
			selectingSlot = slot;
		}

		/// <summary>
		/// While a slot is being given a destination, the building the player clicks next, other
		/// than the sending one, becomes it.
		/// </summary>
		private void Update()
		{
			if (selectingSlot == null || !Input.GetMouseButtonDown(0) || Utils.IsPointerOverUI())
			{
				return;
			}
			Building target;
			ManagerBehaviour<BuildingManager>.instance.TryGetBuilding(MousePos.tileIndex, out target);
			if (target && target != building && target.logistics)
			{
				selectingSlot.destination = target.logistics;
				selectingSlot = null;
			}
		}
	}
}
