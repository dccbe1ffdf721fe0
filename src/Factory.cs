namespace BelnoTor
{
	/// <summary>
	/// Marks a building that makes products from other products.
	/// </summary>
	public class Factory : BuildingBehaviour
	{
	}
}
