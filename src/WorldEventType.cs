namespace BelnoTor
{
	/// <summary>
	/// Whether a world event is good, bad or neither for the player.
	/// </summary>
	public enum WorldEventType
	{
		Neutral,
		Positive,
		Negative
	}
}
