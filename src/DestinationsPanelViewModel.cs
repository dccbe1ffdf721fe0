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
	}
}
