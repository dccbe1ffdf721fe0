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

		/// <summary>
		/// Whether vehicles of the network can drive from one of this building's connection tiles
		/// to one of the destination's.
		/// </summary>
		public bool HasPath(BuildingLogistics destination, ConnectivityNetwork network)
		{
			List<int> starts = new List<int>();
			List<int> targets = new List<int>();
			this.building.topology.GetConnectionTiles(starts, this.building.tile, this.building.rotation, network.networkName);
			destination.building.topology.GetConnectionTiles(targets, destination.building.tile, destination.building.rotation, network.networkName);
			foreach (int start in starts)
			{
				foreach (int target in targets)
				{
					// The vehicle pathfinder may search on another thread; the answer is needed now.
					Path path = network.vehiclePathfinder.FindPath(start, target);
					path.WaitForReady(-1);
					bool found = path.wasFound;
					Pathfinding.pathPool.Return(path);
					if (found)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
