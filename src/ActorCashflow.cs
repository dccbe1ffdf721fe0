namespace BelnoTor
{
	/// <summary>
	/// How an actor's money went last month; the order is the order of the cashflow labels and colours.
	/// </summary>
	public enum ActorCashflow
	{
		BLEEDING,
		LOSING,
		GAINING,
		PROSPERING
	}
}
