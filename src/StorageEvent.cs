namespace BelnoTor
{
	/// <summary>
	/// Raised by a product storage when amount of product was put into or pulled from it by actor.
	/// </summary>
	public delegate void StorageEvent(ProductDefinition product, int amount, IActor actor);
}
