namespace BelnoTor
{
	/// <summary>
	/// Tile directions, numbered as Tile's neighbour tables: 0 to 3 straight (South is y - 1,
	/// North y + 1, East x + 1), 4 to 7 diagonal in the order of the connectivity bits. The
	/// upper-case names are the same numbers as the connectivity layers name them.
	/// </summary>
	public enum Direction : byte
	{
		South = 0,
		East = 1,
		North = 2,
		West = 3,
		SouthEast = 4,
		NorthWest = 5,
		SouthWest = 6,
		NorthEast = 7,

		BOTTOM = 0,
		RIGHT = 1,
		TOP = 2,
		LEFT = 3,
		TOP_RIGHT = 4,
		BOTTOM_LEFT = 5,
		TOP_LEFT = 6,
		BOTTOM_RIGHT = 7
	}
}
