namespace BelnoTor
{
	/// <summary>
	/// Building component that takes part in deliveries: the end point vehicles are sent to.
	/// </summary>
	public class BuildingLogistics : BuildingBehaviour
	{
	}
}
