namespace BelnoTor
{
	/// <summary>
	/// The vehicles of a building for one network, made from vehiclePrefab when they are needed.
	/// </summary>
	public class JITVehicleFleet : BuildingBehaviour
	{
		public Vehicle vehiclePrefab;
	}
}
