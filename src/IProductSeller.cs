namespace BelnoTor
{
	/// <summary>
	/// A building component that sells products and sets up what it sells.
	/// </summary>
	public interface IProductSeller
	{
		void InitializeSoldProducts();
	}
}
