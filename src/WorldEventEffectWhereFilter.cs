namespace BelnoTor
{
	/// <summary>
	/// Where an effect applies: the whole map, the event's region, or within its range of tiles.
	/// </summary>
	public enum WorldEventEffectWhereFilter
	{
		Everywhere,
		Region,
		Range
	}
}
