namespace BelnoTor
{
	/// <summary>
	/// Marks a building whose harvester modules gather raw resources.
	/// </summary>
	public class GathererHub : BuildingBehaviour
	{
	}
}
