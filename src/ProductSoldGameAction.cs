namespace BelnoTor
{
	/// <summary>
	/// The game action of selling a product to a settlement's shop.
	/// </summary>
	public class ProductSoldGameAction
	{
		public readonly IActor actor;

		public readonly ProductDefinition product;

		public readonly Shop shop;

		public ProductSoldGameAction(IActor actor, ProductDefinition product, Shop shop)
		{
			this.actor = actor;
			this.product = product;
			this.shop = shop;
		}
	}
}
