namespace BelnoTor
{
	/// <summary>
	/// The starter loan that comes with the difficulty, or a loan taken from a settlement.
	/// </summary>
	public enum LoanType
	{
		STARTER,
		SETTLEMENT
	}
}
