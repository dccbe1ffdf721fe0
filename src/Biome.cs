namespace BelnoTor
{
	/// <summary>
	/// Ground kind of a tile; stored as one byte per tile in savegames and world data.
	/// </summary>
	public enum Biome : byte
	{
		GRASS = 0,
		SHORE = 1
	}
}
