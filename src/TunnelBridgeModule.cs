using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// Bridges and tunnels of a network layer: a path step between two tiles in line that are not
	/// neighbours joins them through the tiles between, which the network does not occupy.
	/// </summary>
	public class TunnelBridgeModule : ConnectivityNetworkLayerModule
	{
		public double bridgeTileCost = 100.0;
		public double tunnelTileCost = 150.0;

		private Dictionary<int, int> _exitByEntrance = new Dictionary<int, int>();
		private Dictionary<int, WormholeType> _typeByEntrance = new Dictionary<int, WormholeType>();

		public override void Initialize(bool isLoadedFromSavegame)
		{
			_exitByEntrance.Clear();
			_typeByEntrance.Clear();
		}

		public override void OnPostPlacePath(ref List<int> path, ref byte[] connectivity, IActor owner = null)
		{
			for (int i = 1; i < path.Count; i++)
			{
				if (!Tile.IsAdjacent(path[i - 1], path[i]) && Tile.GetDirectionNonAdjacent(path[i - 1], path[i]) < 4)
				{
					AddWormhole(path[i - 1], path[i], WormholeManager.GetLinkType(path[i - 1], path[i]));
				}
			}
		}

		/// <summary>
		/// Tiles that are not neighbours are joined only in line.
		/// </summary>
		public override bool CanConnect(int tile1, int tile2)
		{
			return Tile.IsAdjacent(tile1, tile2) || Tile.GetDirectionNonAdjacent(tile1, tile2) < 4;
		}

		public override void OnPostRemove(int tile, byte prevConnectivity)
		{
			if (_exitByEntrance.TryGetValue(tile, out int exit))
			{
				_exitByEntrance.Remove(tile);
				_exitByEntrance.Remove(exit);
				_typeByEntrance.Remove(tile);
				_typeByEntrance.Remove(exit);
			}
		}

		/// <summary>
		/// Refuses a bridge or tunnel of the path whose end already ends another one: a tile keeps
		/// one link.
		/// </summary>
		public override bool ValidatePathPlacement(List<int> path, out string validationError)
		{
			validationError = null;
			for (int i = 1; i < path.Count; i++)
			{
				if (!Tile.IsAdjacent(path[i - 1], path[i]) && (EndsOtherLink(path[i - 1], path[i]) || EndsOtherLink(path[i], path[i - 1])))
				{
					validationError = string.Format(LocalizedTextTable.instance.cannotConnectError, Tile.GetCoordinateString(path[i - 1]), Tile.GetCoordinateString(path[i]));
					return false;
				}
			}

			return true;
		}

		private bool EndsOtherLink(int tile, int other)
		{
			return _exitByEntrance.TryGetValue(tile, out int exit) && exit != other;
		}

		public override void OnVehiclePathfinderGetAdditionalConnections(int tile, List<int> lst)
		{
			if (_exitByEntrance.TryGetValue(tile, out int exit))
			{
				lst.Add(exit);
			}
		}

		/// <summary>
		/// Vehicles cross a built link as they would the tiles it spans, a one-way link only in its direction.
		/// </summary>
		public override int OnVehiclePathfinderGetCost(int from, int to, int currentCost)
		{
			if (!_exitByEntrance.TryGetValue(from, out int exit) || exit != to)
			{
				return currentCost;
			}

			OneWayTraversabilityModule oneWay = layer.GetModule<OneWayTraversabilityModule>();
			return oneWay != null && oneWay.IsOneWayTile(from) && oneWay.GetOneWayDirection(from) != Tile.GetDirectionNonAdjacent(from, to) ? int.MaxValue : Pathfinding.StepCost * Tile.AxisDistance(from, to);
		}

		public override void OnBuildPathfinderGetAdditionalConnections(int tile, List<int> lst)
		{
			OnVehiclePathfinderGetAdditionalConnections(tile, lst);
		}

		/// <summary>
		/// A jump costs as the road steps it spans, a new one at least as many steps as its price
		/// buys road tiles.
		/// </summary>
		public override int OnBuildPathfinderGetCost(int from, int to, int currentCost)
		{
			if (currentCost == int.MaxValue || Tile.IsAdjacent(from, to))
			{
				return currentCost;
			}

			double steps = Tile.AxisDistance(from, to);
			if (!(_exitByEntrance.TryGetValue(from, out int exit) && exit == to))
			{
				steps = System.Math.Max(steps, CalculateWormholeCost(from, to, WormholeManager.GetLinkType(from, to)) / layer.GetPlacingNewTileCost());
			}

			return (int)(currentCost * steps);
		}

		/// <summary>
		/// As the road mode would take the path: a built bridge's end only with the bridge, and a new
		/// jump entered from the side only where the tile ahead, to which FixOverpassConnectivity
		/// moves its ramp, can take it.
		/// </summary>
		public override int OnBuildPathfinderGetAdditionalCost(int from, int to, int approachedFrom, AStarOpenListNode node, int cost)
		{
			if (TryGetBridgeExit(from, out int exit) && exit != to && exit != approachedFrom)
			{
				return int.MaxValue;
			}

			if (Tile.IsAdjacent(from, to) || approachedFrom < 0 || TryGetBridgeOrTunnelExit(from, out exit) && exit == to)
			{
				return cost;
			}

			byte direction = Tile.GetDirectionNonAdjacent(to, from);
			return Tile.GetDirection(from, approachedFrom) != direction
				&& !ManagerBehaviour<OverpassManager>.instance.TerrainAndBuildingsAllowsOverpass(Tile.Move(from, Tile.InvertDirection(direction)), to) ? int.MaxValue : cost;
		}

		public override void Serialize(BinaryWriter writer)
		{
			Serializer.Serialize(writer, _exitByEntrance);
			Serializer.Serialize(writer, _typeByEntrance);
		}

		public override void Deserialize(BinaryReader reader)
		{
			_exitByEntrance = (Dictionary<int, int>)Serializer.Deserialize(reader);
			_typeByEntrance = (Dictionary<int, WormholeType>)Serializer.Deserialize(reader);
		}

		public override void Clear()
		{
			_exitByEntrance.Clear();
			_typeByEntrance.Clear();
		}

		public bool HasBridgeOrTunnelEntrance(int tile)
		{
			return _exitByEntrance.ContainsKey(tile);
		}

		/// <summary>
		/// The other end of the bridge starting at the tile; tunnels do not count.
		/// </summary>
		public bool TryGetBridgeExit(int entrance, out int exit)
		{
			if (_typeByEntrance.TryGetValue(entrance, out WormholeType type) && type == WormholeType.BRIDGE)
			{
				return _exitByEntrance.TryGetValue(entrance, out exit);
			}

			exit = -1;
			return false;
		}

		/// <summary>
		/// Price of the jumps of the path that are not built yet, as the bridges or tunnels the
		/// terrain between asks for.
		/// </summary>
		public override double GetPathCost(List<int> path)
		{
			double cost = 0;
			for (int i = 1; i < path.Count; i++)
			{
				if (!Tile.IsAdjacent(path[i - 1], path[i]) && !(_exitByEntrance.TryGetValue(path[i - 1], out int exit) && exit == path[i]))
				{
					cost += CalculateWormholeCost(path[i - 1], path[i], WormholeManager.GetLinkType(path[i - 1], path[i]));
				}
			}

			return cost;
		}

		public bool TryGetBridgeOrTunnelExit(int entrance, out int exit)
		{
			return _exitByEntrance.TryGetValue(entrance, out exit);
		}

		/// <summary>
		/// Finds the bridge passing over or starting at the tile; rampTiles holds its two ends.
		/// </summary>
		public bool TryGetBridgeBySegment(int tile, out Int2 rampTiles)
		{
			foreach (KeyValuePair<int, int> link in _exitByEntrance)
			{
				if (_typeByEntrance[link.Key] != WormholeType.BRIDGE || link.Key > link.Value)
				{
					continue;
				}

				if (IsOnSegment(tile, link.Key, link.Value))
				{
					rampTiles = new Int2(link.Key, link.Value);
					return true;
				}
			}

			rampTiles = Int2.zero;
			return false;
		}

		/// <summary>
		/// Price of a link of that kind between the two tiles, by its length.
		/// </summary>
		public double CalculateWormholeCost(int from, int to, WormholeType type)
		{
			double perTile = type == WormholeType.BRIDGE ? bridgeTileCost : tunnelTileCost;
			return Tile.AxisDistance(from, to) * perTile;
		}

		private void AddWormhole(int entrance, int exit, WormholeType type)
		{
			_exitByEntrance[entrance] = exit;
			_exitByEntrance[exit] = entrance;
			_typeByEntrance[entrance] = type;
			_typeByEntrance[exit] = type;
			layer.QueueTileCacheUpdate(entrance);
			layer.QueueTileCacheUpdate(exit);
		}

		private static bool IsOnSegment(int tile, int start, int end)
		{
			if (tile == start || tile == end)
			{
				return true;
			}

			byte direction = Tile.GetDirectionNonAdjacent(start, end);
			if (direction >= 8 || Tile.GetDirectionNonAdjacent(start, tile) != direction)
			{
				return false;
			}

			return Tile.AxisDistance(start, tile) < Tile.AxisDistance(start, end)
				&& Tile.GetDirectionNonAdjacent(tile, end) == direction;
		}
	}
}
