namespace BelnoTor
{
	/// <summary>
	/// Label of a tile when the map is split into connected land and water areas.
	/// </summary>
	public enum BlobType
	{
		Land,
		Water
	}
}
