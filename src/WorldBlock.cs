namespace BelnoTor
{
	/// <summary>
	/// The block reasons of every tile.
	/// </summary>
	public class WorldBlock
	{
		/// <summary>
		/// Reasons that come from the terrain and are recomputed with it.
		/// </summary>
		public const BlockReason TERRAIN_REASONS = BlockReason.Water | BlockReason.Slope | BlockReason.DiagonalSlope;

		public readonly BlockReason[] blocked;

		public WorldBlock(int size)
		{
			blocked = new BlockReason[size * size];
		}

		/// <summary>
		/// True when the tile has any of the given reasons; tiles outside the world are always
		/// blocked.
		/// </summary>
		public bool IsBlocked(int tile, BlockReason reason)
		{
			if (!Tile.IsValid(tile))
			{
				return true;
			}

			return (blocked[tile] & reason) != 0;
		}

		public void UpdateTerrainTile(int tile, WorldHeight height, WorldWater water)
		{
			BlockReason reasons = height.GetSlope(tile);
			if (water.IsWater(tile))
			{
				reasons |= BlockReason.Water;
			}

			blocked[tile] = (blocked[tile] & ~TERRAIN_REASONS) | reasons;
		}
	}
}
