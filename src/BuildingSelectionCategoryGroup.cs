using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A group of building categories offered together when a building is chosen (e.g. as a
	/// destination), in uiOrder.
	/// </summary>
	public class BuildingSelectionCategoryGroup : ScriptableObject
	{
		public string groupName;
		public int uiOrder;
		public DataCategory[] categories;
		public bool ownedByPlayerOnly = true;
		public bool includeContractDestinations;
		public bool isManualDestinationGroup;
	}
}
