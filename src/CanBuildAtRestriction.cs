/*
 * Checks a land placement in two stages, and the first failure rejects it. Every affected tile
 * passed in by the caller must be free of the CantBuild block. Then every connection tile from the
 * prefab's topology must be buildable for networks, must not sit on an undemolishable network, and
 * must not hold a bridge or tunnel entrance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Can Build At", menuName = "Rise of Industry/Restrictions/Can Build At")]
	public class CanBuildAtRestriction : BuildingPlacementRestriction
	{
		/// <summary>
		/// Scratch buffer reused across calls; it is cleared before each fill.
		/// </summary>
		private readonly List<int> _connectionTiles = new List<int>();

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			if (!ValidateAffectedTiles(affectedTiles))
			{
				return false;
			}
			if (!ValidateConnectionTiles(prefab, tile, rotation))
			{
				return false;
			}
			return true;
		}

		private bool ValidateAffectedTiles(IEnumerable<int> affectedTiles)
		{
			// The caller's affected-tile list is used as given; an empty list passes.
			foreach (int affectedTile in affectedTiles)
			{
				if (ManagerBehaviour<World>.instance.block.IsBlocked(affectedTile, BlockReason.CantBuild))
				{
					return false;
				}
			}
			return true;
		}

		private bool ValidateConnectionTiles(Building prefab, int tile, Direction rotation)
		{
			BuildingTopology topology = prefab.topology;
			_connectionTiles.Clear();
			topology.GetConnectionTiles(_connectionTiles, tile, rotation);
			WorldBlock block = ManagerBehaviour<World>.instance.block;
			List<ConnectivityNetwork> networkEntities = ManagerBehaviour<ConnectivityNetworkManager>.instance.networkEntities;
			foreach (int connectionTile in _connectionTiles)
			{
				if (block.IsBlocked(connectionTile, BlockReason.CantBuildNetwork))
				{
					return false;
				}
				// Each connection tile is tested against every network entity, so any single
				// network can reject it.
				foreach (ConnectivityNetwork item in networkEntities)
				{
					if (item.At(connectionTile) && !item.canBeDemolished)
					{
						return false;
					}
					TunnelBridgeModule tunnelBridgeModule = item.realityLayer.GetModule<TunnelBridgeModule>();
					if (tunnelBridgeModule != null && tunnelBridgeModule.HasBridgeOrTunnelEntrance(connectionTile))
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
