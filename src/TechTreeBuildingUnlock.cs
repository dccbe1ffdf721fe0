using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Technology that allows building a building.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Tech Tree/Building Unlock")]
	public class TechTreeBuildingUnlock : TechTreeUnlock
	{
		[GameDataObjectProperty(typeof(Building))]
		public Building building;
	}
}
