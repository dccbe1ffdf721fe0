/*
 * Requires every connection tile that the prefab's topology gives for one named network to already
 * lie on that network. The check passes when the prefab has no connection manager or when the
 * network name resolves to no network. It also passes when the topology yields no connection tiles
 * for the network.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Connected To Network", menuName = "Rise of Industry/Restrictions/Connected To Network")]
	public class ConnectedToNetworkRestriction : BuildingPlacementRestriction
	{
		[NonLocalizedField]
		[FormerlySerializedAs("_networkName")]
		public string networkName;

		private List<int> _connectionTiles = new List<int>();

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			if (prefab.connectionManager == null)
			{
				return true;
			}
			ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(networkName);
			if (network == null)
			{
				return true;
			}
			BuildingTopology topology = prefab.topology;
			_connectionTiles.Clear();
			// Only connection tiles belonging to networkName are collected here.
			topology.GetConnectionTiles(_connectionTiles, tile, rotation, networkName);
			foreach (int connectionTile in _connectionTiles)
			{
				if (!network.At(connectionTile))
				{
					return false;
				}
			}
			return true;
		}
	}
}
