using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Destinations the player set by hand for the building's deliveries, one per slot.
	/// </summary>
	public class ManualDestinationManager : BuildingBehaviour
	{
		public List<ManualDestinationSlot> slots = new List<ManualDestinationSlot>();
	}
}
