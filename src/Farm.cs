namespace BelnoTor
{
	/// <summary>
	/// Marks a building that grows products on its fields.
	/// </summary>
	public class Farm : BuildingBehaviour
	{
	}
}
