namespace BelnoTor
{
	/// <summary>
	/// Building component that collects figures about the building for the panels; found through Building.analysis.
	/// </summary>
	public class BuildingAnalysis : BuildingBehaviour
	{
	}
}
