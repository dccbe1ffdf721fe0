namespace BelnoTor
{
	/// <summary>
	/// Marks a building whose work is affected by pollution around it; actors keep a list of them.
	/// </summary>
	public class BuildingPollutionEffect : BuildingBehaviour
	{
	}
}
