namespace BelnoTor
{
	/// <summary>
	/// Building component that takes part in deliveries: the end point vehicles are sent to.
	/// </summary>
	public class BuildingLogistics : BuildingBehaviour
	{
		/// <summary>
		/// The name the building shows as sender or receiver of deliveries.
		/// </summary>
		public string userName => buildingName;
	}
}
