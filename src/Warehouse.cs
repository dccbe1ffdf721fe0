namespace BelnoTor
{
	/// <summary>
	/// A building that stores products for the buildings linked to it, within radius tiles.
	/// </summary>
	public class Warehouse : BuildingBehaviour
	{
		public int radius;

		public bool IsWithinRange(int tile)
		{
			return Tile.DistanceSq(base.building.tile, tile) <= this.radius * this.radius;
		}
	}
}
