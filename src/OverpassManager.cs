using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Rules and placement of overpasses: a bridge joins two tiles in one row or column that are
	/// not neighbours, no farther apart than the wormholes' cap. Its ramps need ground a network
	/// may be built on, and the terrain between may not rise above the higher ramp.
	/// </summary>
	public class OverpassManager : ManagerBehaviour<OverpassManager>
	{
		/// <summary>
		/// Jumps the road pathfinder finds must be longer than this, in tiles.
		/// </summary>
		public float minOverpassLength = 2f;

		public bool TerrainAndBuildingsAllowsOverpass(int from, int to)
		{
			WormholeType originalType;
			return TerrainAndBuildingsAllowsOverpass(from, to, out originalType);
		}

		/// <summary>
		/// originalType tells which link of a network already joins the two tiles, None if none
		/// does.
		/// </summary>
		public bool TerrainAndBuildingsAllowsOverpass(int from, int to, out WormholeType originalType)
		{
			originalType = GetExistingWormhole(from, to);
			if (!Tile.IsValid(from) || !Tile.IsValid(to) || from == to || Tile.IsAdjacent(from, to) || Tile.GetDirectionNonAdjacent(from, to) >= 4
				|| Tile.AxisDistance(from, to) > ManagerBehaviour<WormholeManager>.instance.maxWormholeLength)
			{
				return false;
			}
			WorldBlock block = World.Block;
			if (block.IsBlocked(from, BlockReason.CantBuildNetwork) || block.IsBlocked(to, BlockReason.CantBuildNetwork))
			{
				return false;
			}
			WorldHeight height = World.Height;
			int rampHeight = Mathf.Max(height.GetEdgeMaxHeight(from), height.GetEdgeMaxHeight(to));
			Direction direction = (Direction)Tile.GetDirectionNonAdjacent(from, to);
			for (int tile = Tile.Move(from, direction); tile != to; tile = Tile.Move(tile, direction))
			{
				if (height.GetEdgeMaxHeight(tile) > rampHeight)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The bridge from start to end as a path of its two ramps; false when they are not in one
		/// row or column or are neighbours. result gets the two tiles either way.
		/// </summary>
		public static bool TryGeneratePath(TunnelBridgeModule module, int start, int end, List<int> result)
		{
			result.Add(start);
			result.Add(end);
			return module != null && Tile.IsValid(start) && Tile.IsValid(end) && start != end && !Tile.IsAdjacent(start, end) && Tile.GetDirectionNonAdjacent(start, end) < 4;
		}

		public static bool ValidatePlacement(List<int> tiles, ConnectivityNetwork network, out string error)
		{
			if (tiles.Count < 2 || !ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(tiles[0], tiles[tiles.Count - 1]))
			{
				error = LocalizedTextTable.instance.overpassBlockedError;
				return false;
			}
			return network.realityLayer.ValidatePathPlacement(tiles, out error);
		}

		public static void PlacePath(ConnectivityNetworkLayer layer, List<int> tiles, int tier, bool oneWay)
		{
			ConnectivityUtils.PlacePath(layer, tiles, tier, false, Player.localPlayer);
			if (oneWay)
			{
				layer.MakePathOneWay(tiles, Player.localPlayer);
			}
			else
			{
				layer.MakePathTwoWay(tiles, Player.localPlayer);
			}
		}

		/// <summary>
		/// The network's price of the path, times the tier's cost multiplier and the local
		/// player's wormhole cost multiplier.
		/// </summary>
		public static double GetBuildCost(List<int> tiles, ConnectivityNetwork network, int tier)
		{
			if (tiles.Count == 0)
			{
				return 0;
			}
			TierModule tierModule = network.realityLayer.GetModule<TierModule>();
			double multiplier = tierModule != null ? tierModule.GetCostMultiplier(tier) : 1f;
			return network.realityLayer.GetPathCost(tiles) * multiplier * Player.localPlayer.techTreeLogistics.GetWormholeCostMultiplier();
		}

		private static WormholeType GetExistingWormhole(int from, int to)
		{
			ConnectivityNetworkManager networks = ManagerBehaviour<ConnectivityNetworkManager>.instance;
			if (networks == null || networks.networkEntities == null)
			{
				return WormholeType.None;
			}
			foreach (ConnectivityNetwork network in networks.networkEntities)
			{
				TunnelBridgeModule module = network.realityLayer ? network.realityLayer.GetModule<TunnelBridgeModule>() : null;
				int exit;
				if (module == null || !module.TryGetBridgeOrTunnelExit(from, out exit) || exit != to)
				{
					continue;
				}
				return module.TryGetBridgeExit(from, out exit) ? WormholeType.BRIDGE : WormholeType.TUNNEL;
			}
			return WormholeType.None;
		}
	}
}
