namespace BelnoTor
{
	/// <summary>
	/// Marks the building that stands at a region's centre as the region's building.
	/// </summary>
	public class RegionCenter : BuildingBehaviour
	{
	}
}
