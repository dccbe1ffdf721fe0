namespace BelnoTor
{
	/// <summary>
	/// A round area of a region, around a centre tile.
	/// </summary>
	public class RegionZone
	{
		public RegionZone(Region region, int center, int radius)
		{
			this.region = region;
			this.center = center;
			this.radius = radius;
		}

		public Region region { get; }
		public int center { get; }
		public int radius { get; }

		public bool Contains(int tile)
		{
			return region.ContainsTile(tile) && Tile.DistanceSq(tile, center) <= radius * radius;
		}

		public bool Contains(Building building)
		{
			return Contains(building.tile);
		}
	}
}
