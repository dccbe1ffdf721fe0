namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the state buys products of the local player.
	/// </summary>
	public struct PlayersProductSoldByStateEvent
	{
		public PlayersProductSoldByStateEvent(ProductDefinition productDefinition, int amount, double overallPrice)
		{
			this.productDefinition = productDefinition;
			this.amount = amount;
			this.overallPrice = overallPrice;
		}

		public readonly ProductDefinition productDefinition;

		public readonly int amount;

		public readonly double overallPrice;
	}
}
