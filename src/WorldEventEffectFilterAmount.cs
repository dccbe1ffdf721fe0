namespace BelnoTor
{
	/// <summary>
	/// Whether an effect filter applies to every matching element or to one picked at random.
	/// </summary>
	public enum WorldEventEffectFilterAmount
	{
		All,
		OneRandomElement
	}
}
