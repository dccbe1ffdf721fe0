namespace BelnoTor
{
	/// <summary>
	/// A building component that hands products to consumers the player picked by hand.
	/// </summary>
	public interface IManualProductProvider
	{
		/// <summary>
		/// Whether every consumer of the product has what it asked for.
		/// </summary>
		bool AllConsumersSatisfied(ProductDefinition product);
	}
}
