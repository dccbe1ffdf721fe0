using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Open transport requests of a building, each to a destination building.
	/// </summary>
	public class BuildingTransportManager : BuildingBehaviour
	{
		public List<Building> requestDestinations = new List<Building>();

		public void CancelRequestsWithDestination(Building destination)
		{
			this.requestDestinations.RemoveAll((Building d) => d == destination);
		}
	}
}
