namespace BelnoTor
{
	/// <summary>
	/// How a search keeps its per-tile data: in arrays the size of the world, or in a dictionary of
	/// only the tiles it touched.
	/// </summary>
	public enum NodeIndexingMethod
	{
		WORLD_ARRAY,
		DICTIONARY
	}
}
