using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The network connections of a building and the spots where its vehicles park.
	/// </summary>
	public class BuildingConnectionManager : BuildingBehaviour
	{
		public Connection[] connections = new Connection[0];

		public Transform[] parkingPath = new Transform[0];

		/// <summary>
		/// Connection tiles of a building at x, y with the given rotation, grouped by network and
		/// by whether they may be demolished. Invisible connections are left out unless asked for;
		/// tiles outside the map are left out when onlyValidTiles is set.
		/// </summary>
		public List<BuildingNetworkConnections> GetConnectionIndices(int x, int y, Direction rotation, bool includeInvisible, bool onlyValidTiles)
		{
			List<BuildingNetworkConnections> result = new List<BuildingNetworkConnections>();
			List<int> tiles = new List<int>();
			foreach (Connection connection in this.connections)
			{
				if (connection.invisible && !includeInvisible)
				{
					continue;
				}
				BuildingNetworkConnections group = result.Find((BuildingNetworkConnections g) => g.network == connection.network && g.preventDemolish == connection.preventDemolish);
				if (group == null)
				{
					group = new BuildingNetworkConnections
					{
						network = connection.network,
						preventDemolish = connection.preventDemolish
					};
					result.Add(group);
				}
				tiles.Clear();
				connection.GetConnectionTiles(x, y, rotation, tiles);
				foreach (int tile in tiles)
				{
					if ((!onlyValidTiles || Tile.IsValid(tile)) && !group.tiles.Contains(tile))
					{
						group.tiles.Add(tile);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The connections of the building to the named network, in their order.
		/// </summary>
		public IEnumerable<Connection> FindConnectionsForNetwork(string networkName)
		{
			foreach (Connection connection in this.connections)
			{
				if (connection.network == networkName)
				{
					yield return connection;
				}
			}
		}
	}
}
