using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Technology that allows building a building.
	/// </summary>
	public class TechTreeBuildingUnlock : TechTreeUnlock
	{
		[GameDataObjectProperty(typeof(Building))]
		public Building building;
	}
}
