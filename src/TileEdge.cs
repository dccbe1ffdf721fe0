namespace BelnoTor
{
	/// <summary>
	/// Terrain heights are kept on tile corners; the corner at a tile's own coordinates carries
	/// the tile's index, so edge and tile indices coincide.
	/// </summary>
	public static class TileEdge
	{
		public static int GetIndex(int x, int y)
		{
			return Tile.GetIndex(x, y);
		}

		public static int GetIndex(Int2 coordinates)
		{
			return Tile.GetIndex(coordinates);
		}

		public static int GetIndex(int tile)
		{
			return tile;
		}
	}
}
