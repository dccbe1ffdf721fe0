using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The connection tiles a building has on one network.
	/// </summary>
	public class BuildingNetworkConnections
	{
		public string network;

		public List<int> tiles = new List<int>();

		public bool preventDemolish;
	}
}
