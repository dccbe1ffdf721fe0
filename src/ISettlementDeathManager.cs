namespace BelnoTor
{
	/// <summary>
	/// Ends a settlement whose population is gone.
	/// </summary>
	public interface ISettlementDeathManager
	{
		void KillSettlement();
	}
}
