namespace BelnoTor
{
	/// <summary>
	/// Market prices of products: a product's price formula, evaluated on the product, scaled by
	/// the difficulty's price setting.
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
	}
}
