namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a settlement's shop buys products of the local player.
	/// </summary>
	public struct PlayersProductSoldByShopEvent
	{
		public PlayersProductSoldByShopEvent(ProductDefinition productDefinition, int amount, double overallPrice)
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
