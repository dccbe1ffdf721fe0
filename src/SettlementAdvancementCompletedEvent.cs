namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a settlement has reached its next tier.
	/// </summary>
	public struct SettlementAdvancementCompletedEvent
	{
		public SettlementAdvancementCompletedEvent(SettlementAdvancement settlementAdvancement)
		{
			this.settlementAdvancement = settlementAdvancement;
		}

		public readonly SettlementAdvancement settlementAdvancement;
	}
}
