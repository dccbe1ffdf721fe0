namespace BelnoTor
{
	/// <summary>
	/// The global market's standing for a product: modifier is added to 1 to scale its price
	/// (0.1 is +10%).
	/// </summary>
	public struct ProductPricingInfo
	{
		public ProductPricingInfo(float modifier)
		{
			this.modifier = modifier;
		}

		public readonly float modifier;
	}
}
