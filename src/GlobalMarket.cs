namespace BelnoTor
{
	/// <summary>
	/// Market prices of products: a product's price formula, evaluated on the product, scaled by
	/// the difficulty's price setting, and each product's market modifier.
	/// </summary>
	public class GlobalMarket : ManagerBehaviour<GlobalMarket>
	{
		/// <summary>
		/// The price the actor pays or gets for one unit; the same for every actor.
		/// </summary>
		public float GetFinalPrice(ProductDefinition product, IActor actor)
		{
			if (!product || !product.price)
			{
				return 0f;
			}

			return (float) product.price.Evaluate(product) * ManagerBehaviour<GameParametersManager>.instance.difficulty.prices;
		}

		/// <summary>
		/// The market modifier comes from the price multiplier of the product's category (1.1 gives
		/// +0.1); a product without a product category has none.
		/// </summary>
		public ProductPricingInfo GetPricingInfo(ProductDefinition product)
		{
			ProductCategory category = product.productCategory;
			return new ProductPricingInfo(category != null ? category.priceMultiplier - 1f : 0f);
		}
	}
}
