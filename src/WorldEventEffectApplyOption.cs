namespace BelnoTor
{
	/// <summary>
	/// When an effect acts: once as the event starts, once as it ends, or for its whole duration.
	/// </summary>
	public enum WorldEventEffectApplyOption
	{
		Continuous,
		OnStart,
		OnEnd
	}
}
