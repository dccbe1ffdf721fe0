using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Finds where roads can be laid: A* over the tiles in the four straight directions, cheap
	/// along existing and planned roads, impossible through tiles roads cannot be built on, and
	/// across water or through hills by the bridges and tunnels the terrain allows.
	/// </summary>
	public class AiSharedPathfinder : ScriptableObject, IAiSharedPathfinder
	{
		public int panic = 50000;

		/// <summary>
		/// Cost of a step onto a tile that already has (or is planned to get) a road.
		/// </summary>
		public int roadStepCost = 2;

		/// <summary>
		/// Extra cost of a step onto a sloped tile.
		/// </summary>
		public int slopeStepCost = 10;

		/// <summary>
		/// How many border tiles, nearest first, a path to a border tries to reach.
		/// </summary>
		public int borderCandidates = 8;

		/// <summary>
		/// Cost of each tile a bridge or tunnel spans.
		/// </summary>
		public int bridgeStepCost = 30;

		/// <summary>
		/// Extra cost of a step of the state's roads into a town's urban area, so that they keep off
		/// the ground the town's houses need.
		/// </summary>
		public int urbanStepCost = 100;

		private PathfinderInstance _pathfinder;
		private bool _forState;
		private List<int> _blockedTiles;
		private readonly HashSet<int> _plannedTiles = new HashSet<int>();
		private readonly Dictionary<int, int> _plannedJumps = new Dictionary<int, int>();
		private int _target;

		public void Initialize()
		{
			var graph = new WorldJITPathfinderGraph(GetCost, GetWormholes, Tile.dir4I);
			var arguments = new PathfinderArguments
			{
				heuristics = Pathfinding.ManhattanHeuristic,
				additionalCostFnc = GetJumpAfterJumpCost,
				options = PathfinderOptions.NONE,
				panic = panic
			};
			_pathfinder = new PathfinderInstance(Pathfinding.astar, graph, arguments);
		}

		public Path FindPath(int from, int to, IActor owner)
		{
			return FindPath(from, to, owner, null, null);
		}

		/// <summary>
		/// A path that does not cross affectedTiles and may share the tiles of paths.
		/// </summary>
		public Path FindPath(int from, int to, IActor owner, List<int> affectedTiles, List<Path> paths)
		{
			if (_pathfinder == null)
			{
				Initialize();
			}

			_blockedTiles = affectedTiles;
			_forState = owner is State;
			_plannedTiles.Clear();
			if (paths != null)
			{
				foreach (Path path in paths)
				{
					_plannedTiles.UnionWith(path.tiles);
					for (int i = 1; i < path.tiles.Count; i++)
					{
						if (!Tile.IsAdjacent(path.tiles[i - 1], path.tiles[i]))
						{
							_plannedJumps[path.tiles[i - 1]] = path.tiles[i];
							_plannedJumps[path.tiles[i]] = path.tiles[i - 1];
						}
					}
				}
			}

			// A start or target that cannot hold a road (a region centre on a diagonal slope or
			// a tree, a building) is left out: every road to it ends on the same tile next to it.
			from = RoadEnd(from);
			to = RoadEnd(to);
			_target = to;
			Path result = _pathfinder.FindPath(from, to);
			_blockedTiles = null;
			_plannedTiles.Clear();
			_plannedJumps.Clear();
			return result;
		}

		/// <summary>
		/// The tile, or when it cannot hold a road its first neighbour that can; a building's tile (a
		/// town hall on its region's centre) gives its entrance.
		/// </summary>
		private int RoadEnd(int tile)
		{
			Building building = ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
			if (building)
			{
				return building.topology.GetAnyConnectionTile(ConnectivityNetworks.Road.networkName, false);
			}

			if (IsRoadOrBuildable(tile))
			{
				return tile;
			}

			foreach (int offset in Tile.dir4)
			{
				if (Tile.IsValid(tile + offset) && Tile.IsAdjacent(tile, tile + offset) && IsRoadOrBuildable(tile + offset))
				{
					return tile + offset;
				}
			}

			return tile;
		}

		/// <summary>
		/// A path to one of the buildable tiles of the border, trying the tiles nearest to the
		/// straight line out of the start first.
		/// </summary>
		public Path FindPathToBorder(int from, Direction border, IActor owner)
		{
			Tile.GetCoordinates(from, out int x, out int y);
			var candidates = new List<int>();
			for (int i = 0; i < World.Size; i++)
			{
				int tile;
				switch ((int) border)
				{
					case 0: tile = Tile.GetIndex(i, 0); break;
					case 1: tile = Tile.GetIndex(World.Size - 1, i); break;
					case 2: tile = Tile.GetIndex(i, World.Size - 1); break;
					default: tile = Tile.GetIndex(0, i); break;
				}

				if (IsRoadOrBuildable(tile))
				{
					candidates.Add(tile);
				}
			}

			candidates.Sort((a, b) => Tile.DistanceSq(a, from).CompareTo(Tile.DistanceSq(b, from)));
			var notFound = new Path();
			for (int i = 0; i < candidates.Count && i < borderCandidates; i++)
			{
				Path path = FindPath(from, candidates[i], owner);
				if (path.wasFound)
				{
					return path;
				}
			}

			return notFound;
		}

		/// <summary>
		/// A path to the nearest tile where the state's roads leave the map; it joins the state's
		/// roads wherever it meets them, since roads are cheap to follow.
		/// </summary>
		public Path FindPathToStateRoad(int from, IActor owner, List<int> affectedTiles, List<Path> paths)
		{
			ReadOnlyList<int> connections = State.instance.stateConnections;
			int target = -1;
			int bestDistance = int.MaxValue;
			for (int i = 0; i < connections.count; i++)
			{
				int distance = Tile.DistanceSq(from, connections[i]);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					target = connections[i];
				}
			}

			if (target < 0)
			{
				return new Path();
			}

			return FindPath(from, target, owner, affectedTiles, paths);
		}

		public bool ValidatePathPlacement(List<int> tiles)
		{
			foreach (int tile in tiles)
			{
				if (!IsRoadOrBuildable(tile))
				{
					return false;
				}
			}

			return true;
		}

		private bool IsRoadOrBuildable(int tile)
		{
			return ConnectivityNetworks.Road.At(tile) || !World.Block.IsBlocked(tile, BlockReason.CantBuildNetwork);
		}

		private int GetCost(int from, int to)
		{
			if (_blockedTiles != null && _blockedTiles.Contains(to))
			{
				return int.MaxValue;
			}

			if (_plannedTiles.Contains(to) || ConnectivityNetworks.Road.At(to))
			{
				return roadStepCost;
			}

			BlockReason blocked = World.Block.blocked[to];
			if ((blocked & BlockReason.CantBuildNetwork) != 0 && to != _target)
			{
				return int.MaxValue;
			}

			if (!Tile.IsAdjacent(from, to))
			{
				return bridgeStepCost * Tile.AxisDistance(from, to);
			}

			int cost = (blocked & BlockReason.Slope) != 0 ? Pathfinding.StepCost + slopeStepCost : Pathfinding.StepCost;
			return _forState && ManagerBehaviour<SettlementManager>.instance.settlements.Exists(settlement => settlement.IsWithinUrbanArea(to)) ? cost + urbanStepCost : cost;
		}

		private void GetWormholes(int tile, List<int> result)
		{
			for (int direction = 0; direction < 4; direction++)
			{
				if (ManagerBehaviour<WormholeManager>.instance.TryGetWormhole(tile, direction, out WormholeType type, out int exit) && IsFreeJumpEnd(tile, exit) && IsFreeJumpEnd(exit, tile))
				{
					result.Add(exit);
				}
			}
		}

		/// <summary>
		/// Whether the tile is no end of a built or planned bridge or tunnel to another tile than
		/// other: the road keeps one such link per tile.
		/// </summary>
		private bool IsFreeJumpEnd(int tile, int other)
		{
			return !(ConnectivityNetworks.Road.realityLayer.GetModule<TunnelBridgeModule>().TryGetBridgeOrTunnelExit(tile, out int exit) || _plannedJumps.TryGetValue(tile, out exit)) || exit == other;
		}

		/// <summary>
		/// The path takes no jump out of a tile that its previous step reached by a jump, which the
		/// tile would end as well.
		/// </summary>
		private int GetJumpAfterJumpCost(int from, int to, int approachedFrom, AStarOpenListNode node)
		{
			return approachedFrom >= 0 && !Tile.IsAdjacent(approachedFrom, from) && !Tile.IsAdjacent(from, to) ? int.MaxValue : 0;
		}
	}
}
