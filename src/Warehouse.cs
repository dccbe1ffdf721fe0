namespace BelnoTor
{
	/// <summary>
	/// A building that stores products for the buildings linked to it.
	/// </summary>
	public class Warehouse : BuildingBehaviour
	{
	}
}
