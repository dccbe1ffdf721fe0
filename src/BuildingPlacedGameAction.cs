using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The game action of placing a building (or the prefab about to be placed) on tiles.
	/// </summary>
	public class BuildingPlacedGameAction
	{
		public readonly Building building;

		public readonly List<int> tiles;

		public BuildingPlacedGameAction(Building building, List<int> tiles)
		{
			this.building = building;
			this.tiles = new List<int>(tiles);
		}
	}
}
