/*
 * Stores one network layer's links between neighbouring tiles as edge bits in a shared bit map,
 * and turns them into per-tile connectivity masks for visualization, pathfinding, path pricing and
 * placement checks. Placing or removing a tile changes the edge bits, block flags, owner bytes and
 * visualization state, then redraws the tile and its neighbours and refreshes the vehicle
 * pathfinding graph. Attached layer modules, sorted by callOrder, are called at almost every step:
 * they add costs, connections, validation, ownership and save data. Awake must run before
 * Initialize, which builds the edge map and module list, loads savegame data and only then sets up
 * pathfinding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BelnoTor {
	/// <summary>
	/// Represents a layer of a connectivity network.
	/// Manages the connectivity and flow of one type of theme, e.g. water pipes.
	/// </summary>
	public class ConnectivityNetworkLayer : MonoBehaviour {
		#region Fields
		/// <summary>
		/// Bit flags for Place and PlacePath; FORCE_REPLACE_OWNER makes an existing tile take the
		/// new owner, which is otherwise kept.
		/// </summary>
		[Flags]
		public enum PlaceOptions {
			NONE = 0,
			FORCE_REPLACE_OWNER = 1 << 0,
			DO_NOT_UPDATE_TILE = 1 << 1,
		}

		[Header("Layer config")]
		/// <summary>
		/// Define that these tiles block movement.
		/// </summary>
		public BlockReason layerBlockReason;
		/// <summary>
		/// Network won't save data
		/// </summary>
		public bool doNotSaveData = false;
		/// <summary>
		/// When a tile is removed, the tiles adjacent to this will not be updated.
		/// </summary>
		public bool neverUpdateAdjacentTilesOnTileRemoval = false;

		[Header("Pathfinding")]
		/// <summary>
		/// Does this layer contain tiles that can be used to walk across on?
		/// </summary>
		public bool hasPathfinding = false;
		/// <summary>
		/// Does this layer contain tiles that can be used to extend on?
		/// </summary>
		public bool hasBuildPathfinding = false;
		/// <summary>
		/// Indexing method the pathfinding graph should use.
		/// </summary>
		public NodeIndexingMethod pathfindingIndexing;
		/// <summary>
		/// Indexing method the build pathfinding graph should use.
		/// </summary>
		public NodeIndexingMethod buildPathfindingIndexing;
		/// <summary>
		/// Pathfinder.
		/// Available if hasPathfinding is true.
		/// </summary>
		public PathfinderInstance pathfinder;
		/// <summary>
		/// Pathfinding graph.
		/// Available if hasPathfinding is true.
		/// </summary>
		public WorldPathfinderGraph pathfinderGraph;
		/// <summary>
		/// Pathfinder for building.
		/// Available if hasBuildPathfinding is true.
		/// </summary>
		public PathfinderInstance buildPathfinder;
		/// <summary>
		/// Pathfinding graph for building.
		/// Available if hasBuildPathfinding is true.
		/// </summary>
		public WorldJITPathfinderGraph buildPathfinderGraph;

		[Header("Visualization")]
		public ConnectivityNetworkVisualizationList baseVisualizations;

		[Header("Financial")]
		public double connectionCost;

		[Header("Debug configuration")]
		public bool supressVisualizationErrors;

		private ConnectivityNetwork _network;

		/// <summary>
		/// One owner actor id byte per world tile index, sized to World.SizeIndex in Awake; 0 is
		/// written for no owner.
		/// </summary>
		protected byte[] owners;
		protected ConnectivityNetworkLayerVisualizations visualizations;
		/// <summary>
		/// Every module hook and query in this class iterates this list in order, so callOrder sets
		/// which module sees or changes a value first.
		/// </summary>
		protected List<ConnectivityNetworkLayerModule> modules; // Order by call order

		/// <summary>
		/// This map has the data for the connections.
		/// Every tile has 1 or more bits per line per direction.
		/// 1 bit means the connection exists.
		/// 
		/// Structure: ((i << shift) + dir) * 16 + bitshift
		/// 
		/// Type of layer:
		///		Direct - shift = 2
		///			dir 0: Bottom
		///			dir 1: Right
		///		Diagonal - shift = 4
		///			dir 0: Bottom
		///			dir 1: Right
		///			dir 2: Top-Left
		///			dir 3: Bottom-Right
		/// </summary>
		protected NBitDataMap layerData;

		/// <summary>
		/// This is the actual front-end data of the tiles.
		/// Defines which tiles have actual visualizations.
		/// This map has the visualization data.
		/// The actual visualization is chosen depending on the connectivity.
		/// </summary>
		protected Dictionary<int, ConnectivityVisualizationState> tiles;
		/// <summary>
		/// One bit per tile, set only for tiles this layer placed itself; At also counts tiles
		/// reported by modules, and passing ignoreModules reads only this map.
		/// </summary>
		protected NBitDataMap _tileMap;

		/// <summary>
		/// Block flags shared with the world; Place ORs layerBlockReason into a tile's entry and
		/// Remove clears it again.
		/// </summary>
		protected WorldBlock worldBlock;
		protected World worldInstance;

		/// <summary>
		/// This is indexed by a 4-bit direct connectivity mask. It is true for masks with three or
		/// four links, for example 0b0111 or 0b1111. A diagonal layer's mask also holds diagonal
		/// links above bit 3; only its four direct bits index this table.
		/// </summary>
		private static bool[] _intersections = new bool[] {
			false, false, false, false, false, false, false, true,
			false, false, false, true, false, true, true, true
		};
		#endregion
		#region Events
		/// <summary>
		/// Raised at the end of each DoTileCacheUpdate, for the updated tile and for each neighbour
		/// refreshed by UpdateTile.
		/// </summary>
		public event Action<int> onTileCacheUpdate;
		/// <summary>
		/// Raised once per UpdateTile call, for the central tile only, after all neighbours and
		/// post hooks have run.
		/// </summary>
		public event Action<int> onTileUpdate;
		/// <summary>
		/// Raised for every redraw, including each neighbour redraw and calls made by visualization
		/// suppressors or UpdateAllTiles.
		/// </summary>
		public event Action<int> onDoTileUpdate;
		#endregion
		#region Properties

		public ConnectivityNetwork network => _network;

		/// <summary>
		/// Tile index offsets to the 4 or 8 neighbours; UpdateTile adds them to a tile index. Any
		/// other connectivity mode returns null.
		/// </summary>
		public int[] adjacentDirs {
			get {
				switch (_network.connectivityMode) {
					case ConnectivityMode.Direct: return Tile.dir4;
					case ConnectivityMode.Diagonal: return Tile.dir8;
					default: return null;
				}
			}
		}

		/// <summary>
		/// The same neighbours as coordinate offsets, which the pathfinding graphs receive when
		/// they are built.
		/// </summary>
		public Int2[] adjacentDirsI {
			get {
				switch (_network.connectivityMode) {
					case ConnectivityMode.Direct: return Tile.dir4I;
					case ConnectivityMode.Diagonal: return Tile.dir8I;
					default: return null;
				}
			}
		}

		public ConnectivityNetworkLayerVisualizations viz {
			get {
				return visualizations;
			}
		}

		/// <summary>
		/// When false, Place and Remove skip notifying the world with the placed or removed update
		/// mask.
		/// </summary>
		public bool triggerTileUpdate = true;
		#endregion
		#region Public methods

		/// <summary>
		/// Returns the first module, in callOrder, that is of type T or derives from it; null when
		/// none matches.
		/// </summary>
		public T GetModule<T>() where T : ConnectivityNetworkLayerModule {
			for (int i = 0; i < modules.Count; i++) {
				if (modules[i] is T) return (modules[i] as T);
			}
			return null;
		}

		/// <summary>
		/// Builds a mask from the edge bits around (x, y). Each edge is stored once, on one of its
		/// two tiles, so neighbours read the same bit. Bits 0 to 3 are the bottom, right, top and
		/// left links, the same pairing IsConnected uses. Returns 0 before Initialize has created
		/// the edge map.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public byte GetConnectivity(int x, int y) {
			if (layerData == null) return 0;

			int con = 0;

			con |= layerData.Get(x, y, 0) ? (1 << 0) : 0;
			con |= layerData.Get(x, y, 1) ? (1 << 3) : 0;
			con |= layerData.Get(x, y + 1, 0) ? (1 << 2) : 0;
			con |= layerData.Get(x + 1, y, 1) ? (1 << 1) : 0;

			// Bits 4 to 7 are the top-right, bottom-left, top-left and bottom-right links, held in
			// edge slots 2 and 3.
			if (_network.connectivityMode == ConnectivityMode.Diagonal) {
				con |= layerData.Get(x, y, 2) ? (1 << 6) : 0;
				con |= layerData.Get(x, y, 3) ? (1 << 5) : 0;
				con |= layerData.Get(x + 1, y + 1, 2) ? (1 << 7) : 0;
				con |= layerData.Get(x + 1, y - 1, 3) ? (1 << 4) : 0;
			}

			return (byte)con;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public byte GetConnectivity(int index) {
			Tile.GetCoordinates(index, out int x, out int y);

			return GetConnectivity(x, y);
		}

		/// <summary>
		/// Counts set links around the tile, that is the number of set bits GetConnectivity would
		/// return, from the same edge reads.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int CountConnectedTiles(int x, int y) {
			int outbound = 0;

			outbound += layerData.Get(x, y, 0)			? 1 : 0;
			outbound += layerData.Get(x, y, 1)			? 1 : 0;
			outbound += layerData.Get(x, y + 1, 0)		? 1 : 0;
			outbound += layerData.Get(x + 1, y, 1)		? 1 : 0;

			if (_network.connectivityMode == ConnectivityMode.Diagonal) {
				outbound += layerData.Get(x, y, 2)		? 1 : 0;
				outbound += layerData.Get(x, y, 3)		? 1 : 0;
				outbound += layerData.Get(x + 1, y + 1, 2) ? 1 : 0;
				outbound += layerData.Get(x + 1, y - 1, 3) ? 1 : 0;
			}

			return outbound;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int CountConnectedTiles(int tile) {
			Tile.GetCoordinates(tile, out int x, out int y);

			return CountConnectedTiles(x, y);
		}

		/// <summary>
		/// Counts linked neighbours that the one-way module marks as one-way. Bit i of the mask is
		/// mapped to a neighbour through Tile.dirX and Tile.dirY, and the result is 0 when the
		/// layer has no such module.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int CountConnectedOneWayTiles(int x, int y) {
			OneWayTraversabilityModule module = GetModule<OneWayTraversabilityModule>();
			if (!module) return 0;

			int outbound = 0;

			byte connectivity = GetConnectivity(x, y);
			int dirs = _network.connectivityMode == ConnectivityMode.Direct ? 4 : 8;
			for (int i = 0; i < dirs; i++) {
				if ((connectivity & (1 << i)) != 0) {
					int nx = x + Tile.dirX[i];
					int ny = y + Tile.dirY[i];

					if (module.IsOneWayTile(nx, ny, 0)) outbound++;
				}
			}

			return outbound;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int CountConnectedOneWayTiles(int tile) {
			Tile.GetCoordinates(tile, out int x, out int y);

			return CountConnectedOneWayTiles(x, y);
		}

		/// <summary>
		/// Reads the single edge bit between two tiles, picked by their relative direction. Tiles
		/// that are not neighbours give false.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsConnected(int fromX, int fromY, int toX, int toY) {
			switch (Tile.GetDirection(fromX, fromY, toX, toY)) {
				case Direction.BOTTOM:
					return layerData.Get(fromX, fromY, 0);
				case Direction.RIGHT:
					return layerData.Get(fromX + 1, fromY, 1);
				case Direction.TOP:
					return layerData.Get(fromX, fromY + 1, 0);
				case Direction.LEFT:
					return layerData.Get(fromX, fromY, 1);
				case Direction.TOP_RIGHT:
					return layerData.Get(fromX + 1, fromY - 1, 3);
				case Direction.BOTTOM_LEFT:
					return layerData.Get(fromX, fromY, 3);
				case Direction.TOP_LEFT:
					return layerData.Get(fromX, fromY, 2);
				case Direction.BOTTOM_RIGHT:
					return layerData.Get(fromX + 1, fromY + 1, 2);
				default: return false;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsConnected(int fromTile, int toTile) {
			Tile.GetCoordinates(fromTile, out int fx, out int fy);
			Tile.GetCoordinates(toTile, out int tx, out int ty);

			return IsConnected(fx, fy, tx, ty);
		}

		/// <summary>
		/// True only if every module allows the step; with no modules it is always true.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsTraversable(int fromX, int fromY, int toX, int toY) {
			for (int i = 0; i < modules.Count; i++) {
				if (!modules[i].IsTraversable(fromX, fromY, toX, toY)) return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsTraversable(int fromTile, int toTile) {
			Tile.GetCoordinates(fromTile, out int fx, out int fy);
			Tile.GetCoordinates(toTile, out int tx, out int ty);

			return IsTraversable(fx, fy, tx, ty);
		}

		/// <summary>
		/// Connection is checked first, so modules are asked about traversal only when the edge bit
		/// is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsConnectedAndTraversable(int fromX, int fromY, int toX, int toY) {
			return IsConnected(fromX, fromY, toX, toY) && IsTraversable(fromX, fromY, toX, toY);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsConnectedAndTraversable(int fromTile, int toTile) {
			Tile.GetCoordinates(fromTile, out int fx, out int fy);
			Tile.GetCoordinates(toTile, out int tx, out int ty);

			return IsConnectedAndTraversable(fx, fy, tx, ty);
		}

		/// <summary>
		/// Overwrites all 4 or 8 edges around the tile, including the bits kept on neighbouring
		/// tiles. Clearing a bit therefore also removes the link from the neighbour's own mask.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SetConnectivity(int x, int y, byte connectivity) {
			layerData.Set(x, y, 0,		(connectivity & (1 << 0)) != 0);
			layerData.Set(x, y, 1,		(connectivity & (1 << 3)) != 0);
			layerData.Set(x, y + 1, 0,	(connectivity & (1 << 2)) != 0);
			layerData.Set(x + 1, y, 1,	(connectivity & (1 << 1)) != 0);

			if (_network.connectivityMode == ConnectivityMode.Diagonal) {
				layerData.Set(x, y,			2, (connectivity & (1 << 6)) != 0);
				layerData.Set(x, y,			3, (connectivity & (1 << 5)) != 0);
				layerData.Set(x + 1, y + 1, 2, (connectivity & (1 << 7)) != 0);
				layerData.Set(x + 1, y - 1, 3, (connectivity & (1 << 4)) != 0);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SetConnectivity(int index, byte connectivity) {
			Tile.GetCoordinates(index, out int x, out int y);

			SetConnectivity(x, y, connectivity);
		}

		/// <summary>
		/// Merges by OR, so links can only be added here. For example, old mask 0b0001 with 0b0100
		/// gives 0b0101.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void UpdateConnectivity(int x, int y, byte connectivity) {
			SetConnectivity(x, y, (byte)(GetConnectivity(x, y) | connectivity));
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void UpdateConnectivity(int index, byte connectivity) {
			Tile.GetCoordinates(index, out int x, out int y);

			UpdateConnectivity(x, y, connectivity);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsIntersection(int index) {
			Tile.GetCoordinates(index, out int x, out int y);

			return IsIntersection(x, y);
		}
		/// <summary>
		/// Only the four direct bits index the table, so diagonal links never make an intersection.
		/// </summary>
		public bool IsIntersection(int x, int y) {
			byte connectivity = GetConnectivity(x, y);

			return _intersections[connectivity & 0x0F];
		}

		/// <summary>
		/// Sums connection costs for the tiles of a path and then adds whatever each module returns
		/// for the whole path.
		/// </summary>
		public double GetPathCost(List<int> path) {
			double cost = 0;

			#region Connectivity costs
			// An empty path costs nothing here. A single tile costs a full new-tile price only
			// when nothing is there yet.
			if (path.Count < 2) {
				if (path.Count == 1 && !At(path[0])) {
					cost += GetPlacingNewTileCost();
				}
			} else {
				byte[] cons = ConnectivityUtils.CalculateConnectivities(path);
				for (int i = 0; i < path.Count; i++) {
					byte oldCon = GetConnectivity(path[i]);
					byte newCon = cons[i];

					// A tile is charged when its new mask has bits the old mask lacks, or when its
					// new mask is empty; a tile that already has every needed link costs nothing.
					if ((oldCon & cons[i]) != newCon || newCon == 0) {
						// Extending Path
						if (!At(path[i])) {
							cost += GetPlacingNewTileCost();
						} else {
							// Bough already existing tiles
							// For this, the player pays the cost to connect this tile to
							// the one that already exists.
							// Since path nodes are always going to be connected to each other,
							// the cost of a single path[i] relates to the amount of change at Tile[i].
							// So if oldCon is '1010' and newCon is '1011', then the cost should be is = 10 * 1
							// connectionCost * diffCount
							Direction[] existingDirs = Tile.GetDirsFromConnectivity(oldCon);

							// Example: connectionCost 5, old mask 0b0001 and new mask 0b0101 give
							// one new direction, so 5 is added.
							float diffCount = Tile.GetDirsFromConnectivity(newCon)
								.Where(d => !existingDirs.Contains(d))
								.Count();

							cost += connectionCost * diffCount;
						}
					}
				}
			}
			#endregion

			// Modules
			CallOnModules(module => {
				return module.GetPathCost(path);
			}, ret => {
				cost += ret;
			});

			return cost;
		}

		/// <summary>
		/// Full price of a tile with every possible link; connectionCost 5 with 4 possible
		/// directions gives 20.
		/// </summary>
		public double GetPlacingNewTileCost() {
			return connectionCost * network.possibleConnectionDirections;
		}
		#endregion

		#region Pathfinding
		/// <summary>
		/// Builds the multithreaded A* vehicle pathfinder with a Manhattan heuristic, and the build
		/// pathfinder over a just-in-time graph, each only when its flag is set.
		/// </summary>
		private void InitPathfinding(bool wasLoadedFromSavegame) {
			if (hasPathfinding) {
				// Init pathfinding
				PathfinderArguments pathfinderArgs = new PathfinderArguments() {
					options = PathfinderOptions.MULTITHREADED,
					indexingMethod = pathfindingIndexing,
					heuristics = new PathfinderHeuristics(Pathfinding.ManhattanHeuristic)
				};

				pathfinderGraph = new WorldPathfinderGraph(
					GetVehiclePathfinderCost, 
					GetVehiclePathfinderConnections,
					adjacentDirsI
				);

				pathfinder = new PathfinderInstance(
					Pathfinding.astar,
					pathfinderGraph,
					pathfinderArgs,
					ValidateVehiclePath,
					GetVehiclePathfinderAdditionalCost
				);

				// After a load the graph has seen no placements, so every occupied tile, including
				// tiles reported by modules, is pushed into it.
				if (wasLoadedFromSavegame) {
					// Update tiles with connectivity
					for (int i = 0; i < World.SizeIndex; i++) {
						if (At(i)) {
							pathfinderGraph.UpdateTile(i);
						}
					}
				}
			}

			// The build pathfinder is given no path validation callback, only extra costs from the
			// modules.
			if (hasBuildPathfinding) {
				// Init build pathfinding
				PathfinderArguments buildPathfinderArgs = new PathfinderArguments() {
					indexingMethod = buildPathfindingIndexing
				};

				buildPathfinderGraph = new WorldJITPathfinderGraph(
					GetBuildPathfinderCost,
					GetBuildPathfinderAdditionalConnections,
					adjacentDirsI
				);
				buildPathfinder = new PathfinderInstance(
					Pathfinding.astar,
					buildPathfinderGraph,
					buildPathfinderArgs,
					null,
					GetBuildPathfinderAdditionalCost
				);
			}

			// Modules are notified even when neither pathfinder was created.
			CallOnModules((module) => {
				module.OnPathfinderInitialize();
			});
		}

		/// <summary>
		/// Folds the extra cost through the modules in order: each one receives the running total,
		/// starting at 0, and returns the new total.
		/// </summary>
		public virtual int GetVehiclePathfinderAdditionalCost(int from, int to, int approachedFrom, AStarOpenListNode node) {
			int cost = 0;

			for (int i = 0; i < modules.Count; i++) {
				cost = modules[i].OnVehiclePathfinderGetAdditionalCost(from, to, approachedFrom, node, cost);
			}

			return cost;
		}

		public virtual int GetBuildPathfinderAdditionalCost(int from, int to, int approachedFrom, AStarOpenListNode node) {
			int cost = 0;

			for (int i = 0; i < modules.Count; i++) {
				cost = modules[i].OnBuildPathfinderGetAdditionalCost(from, to, approachedFrom, node, cost);
			}

			return cost;
		}

		/// <summary>
		/// Each module may append further reachable tiles to the list, for example ones that are
		/// not neighbours, beyond the plain adjacency of the graph.
		/// </summary>
		protected virtual void GetVehiclePathfinderConnections(int tile, List<int> lst) {
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnVehiclePathfinderGetAdditionalConnections(tile, lst);
			}
		}
		protected virtual void GetBuildPathfinderAdditionalConnections(int tile, List<int> lst) {
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnBuildPathfinderGetAdditionalConnections(tile, lst);
			}
		}

		/// <summary>
		/// An unlinked step starts at int.MaxValue; modules receive that value in order and may
		/// replace it.
		/// </summary>
		public virtual int GetVehiclePathfinderCost(int from, int to) {
			int cost = IsConnected(from, to) ? Pathfinding.StepCost : int.MaxValue;

			foreach (var module in modules) {
				cost = module.OnVehiclePathfinderGetCost(from, to, cost);
			}

			return cost;
		}

		/// <summary>
		/// Build steps use CanConnect instead of existing links, so they price edges that could be
		/// laid rather than edges already laid.
		/// </summary>
		public virtual int GetBuildPathfinderCost(int from, int to) {
			int cost = CanConnect(from, to) ? Pathfinding.StepCost : int.MaxValue;

			for (int i = 0; i < modules.Count; i++) {
				cost = modules[i].OnBuildPathfinderGetCost(from, to, cost);
			}

			return cost;
		}
		#endregion

		#region Tile handling
		/// <summary>
		/// Modules are cleared first, so At only sees this layer's own tiles while they are
		/// removed.
		/// </summary>
		public void RemoveAllTiles() {
			foreach (var module in modules) {
				module.Clear();
			}

			// The keys are copied because Remove deletes entries from the dictionary being
			// enumerated. Neighbours are not redrawn, since they are removed too.
			foreach (int index in GetAllTiles().ToArray()) {
				Remove(index, false);
			}
		}

		/// <summary>
		/// Returns the live key collection of the visualization dictionary, which Place and Remove
		/// change.
		/// </summary>
		public IEnumerable<int> GetAllTiles() {
			return tiles.Keys;
		}

		/// <summary>
		/// An empty path is valid. Otherwise the first tile must exist, and every following step is
		/// checked against the tile before it.
		/// </summary>
		public bool ValidateVehiclePath(List<int> path) {
			if (path.Count == 0) return true;
			if (!At(path[0])) return false;

			int prev = path[0];
			for (int i = 1; i < path.Count; i++) {
				int tile = path[i];

				// A step between neighbours needs an existing target tile, a set edge bit,
				// traversal allowed by all modules and each module's Validate.
				if (Tile.IsAdjacent(prev, tile)) {
					if (!At(tile) || !IsConnectedAndTraversable(prev, tile)) {
						return false;
					}
					foreach (var module in modules) {
						if (!module.Validate(prev, tile)) return false;
					}
				} else {
					// Steps that skip over tiles are left wholly to the modules, and any one of
					// them can reject the path.
					foreach (var module in modules) {
						if (!module.ValidateNonAdjacentPathSegment(prev, tile)) return false;
					}
				}

				prev = tile;
			}

			return true;
		}

		/// <summary>
		/// Returns false with a localized message at the first failure. Modules run last and write
		/// the message themselves through the out parameter.
		/// </summary>
		public bool ValidatePathPlacement(List<int> path, out string validationError) {
			validationError = string.Empty;

			// Only a single-tile path is checked directly against the block mask; for longer paths
			// CanConnect checks both ends of every step.
			if (path.Count == 1 && worldBlock.IsBlocked(path[0], network.checkBlockMask)) {
				validationError = LocalizedTextTable.instance.cannotBuildHereError;
				return false;
			}

			// Each consecutive pair is checked with CanConnect, so a blocked tile or a missing
			// visualization stops the placement.
			for (int i = 1; i < path.Count; i++) {
				if (!CanConnect(path[i-1], path[i])) {
					validationError = string.Format(
						LocalizedTextTable.instance.cannotConnectError, 
						Tile.GetCoordinateString(path[i-1]), 
						Tile.GetCoordinateString(path[i])
					);
					return false;
				}
			}

			foreach (var module in modules) {
				if (!module.ValidatePathPlacement(path, out validationError)) return false;
			}

			return true;
		}

		/// <summary>
		/// Inserts a path into this conveyor network.
		/// Use IVehicle.validNext and IVehicle.validPrev to
		/// find valid networks for vehicles to travel on.
		/// </summary>
		public void PlacePath(List<int> path, IActor owner, byte[] connectivities = null, PlaceOptions options = PlaceOptions.NONE) {
			// Masks are derived from the path when not supplied, and must have one entry per path
			// tile. Pre hooks may replace both the path and the masks by reference before any tile
			// is placed.
			if (connectivities == null) {
				connectivities = ConnectivityUtils.CalculateConnectivities(path);
			}

			foreach (var module in modules) {
				module.OnPrePlacePath(ref path, ref connectivities, owner);
			}

			for (int i = 0; i < path.Count; i++) {
				Place(path[i], owner, connectivities[i], options);
			}

			foreach (var module in modules) {
				module.OnPostPlacePath(ref path, ref connectivities, owner);
			}
		}

		public ConnectivityVisualizationState GetVisualizationState(int tileIndex) {
			return tiles[tileIndex];
		}
		
		/// <summary>
		/// Inserts a tile with connectivity into the network.
		/// </summary>
		public void Place(int tile, IActor owner, byte connectivity, PlaceOptions options = PlaceOptions.NONE) {
			// Module pre hooks run before any state changes, so they see the tile as it was.
			foreach (var module in modules) {
				module.OnPrePlace(tile, connectivity, owner);
			}

			// Taken before the tile bit is set, and includes tiles held by modules; it decides
			// below whether the owner is replaced.
			bool hadPrev = At(tile);

			_tileMap.Set(tile, 0, true);
			worldBlock.blocked[tile] |= layerBlockReason;

			// Any previous visualization state is dropped; UpdateTile draws a new one.
			tiles[tile] = new ConnectivityVisualizationState();
			// The given links are merged with existing ones, so placing a tile again never removes
			// links it already had.
			UpdateConnectivity(tile, connectivity);
			if (options != PlaceOptions.DO_NOT_UPDATE_TILE) {
				UpdateTile(tile);
			}

			// A tile already present keeps its owner unless FORCE_REPLACE_OWNER is set.
			if (!hadPrev || (options & PlaceOptions.FORCE_REPLACE_OWNER) != 0) {
				SetOwner(tile, owner);
			}

			foreach (var module in modules) {
				module.OnPostPlace(tile, connectivity, owner);
			}

			// The world is notified last, after module post hooks have run.
			if (triggerTileUpdate) {
				worldInstance.UpdateTile(tile, WorldUpdateMask.NETWORK_TILE_PLACED);
			}
		}

		/// <summary>
		/// Removes a tile from the conveyor network.
		/// </summary>
		public void Remove(int tile, bool updateAdjacent = true) {
			// Does nothing for empty tiles, but a tile known only to a module counts as present
			// and goes through the whole removal.
			if (!At(tile)) return;
			// The layer setting overrides the argument, so neighbours are never redrawn on removal
			// when it is on.
			if (this.neverUpdateAdjacentTilesOnTileRemoval) updateAdjacent = false;


			foreach (var module in modules) {
				module.OnPreRemove(tile);
			}

			_tileMap.Set(tile, 0, false);
			worldBlock.blocked[tile] &= ~layerBlockReason;

			tiles.Remove(tile);

			// The mask is read before clearing so that post-remove hooks can see which links the
			// tile had.
			byte prevCon = this.GetConnectivity(tile);
			// Clearing all edges also removes the matching links from neighbouring tiles' masks.
			this.SetConnectivity(tile, 0);

			SetOwner(tile, null);

			foreach (var module in modules) {
				module.OnPostRemove(tile, prevCon);
			}

			// Redraws the now empty tile and, unless disabled, its neighbours so they drop the
			// removed links.
			UpdateTile(tile, updateAdjacent);

			if (triggerTileUpdate) {
				worldInstance.UpdateTile(tile, WorldUpdateMask.NETWORK_TILE_REMOVED);
			}
		}
		#endregion

		#region Oneway traversability
		/// <summary>
		/// Both calls do nothing when the layer has no one-way module.
		/// </summary>
		public void MakePathOneWay(List<int> path, IActor actor) {
			GetModule<OneWayTraversabilityModule>()?.MakePathOneWay(path, actor);
		}
		public void MakePathTwoWay(List<int> path, IActor actor) {
			GetModule<OneWayTraversabilityModule>()?.MakePathTwoWay(path, actor);
		}
		#endregion

		#region Updating connectivity
		/// <summary>
		/// Neighbours get DoUpdateTile and a cache update but no pre or post update hooks; only the
		/// central tile runs those and raises onTileUpdate.
		/// </summary>
		public virtual void UpdateTile(int tile, bool updateAdjacent = true) {
			// Prepare before update
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnPreUpdateTile(tile);
			}
			// Do update
			DoUpdateTile(tile);
			// Update tile
			QueueTileCacheUpdate(tile);

			if (updateAdjacent) {
				// Update adjacent tiles
				foreach (int adj in adjacentDirs) {
					// A neighbour is the tile index plus an offset, kept only if Tile.IsValid
					// accepts it.
					int nTile = tile + adj;

					if (Tile.IsValid(nTile)) {
						DoUpdateTile(nTile);
						QueueTileCacheUpdate(nTile);
					}
				}
			}

			// Update modules
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnPostUpdateTile(tile);
			}

			onTileUpdate?.Invoke(tile);
		}

		/// <summary>
		/// Redraws a single tile between module hooks. Visualization suppressors call this directly
		/// through their own onDoTileUpdate event.
		/// </summary>
		protected virtual void DoUpdateTile(int tile) {
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnPreDoUpdateTile(tile);
			}

			UpdateVisualization(tile);

			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnPostDoUpdateTile(tile);
			}

			onDoTileUpdate?.Invoke(tile);
		}

		/// <summary>
		/// The old drawing is always cleaned. A new one is drawn only when the tile exists and is
		/// not suppressed, and the returned state is stored in tiles.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void UpdateVisualization(int tile) {
			byte connectivity = GetConnectivity(tile);

			// hasMain is true only for tiles placed by this layer itself, not ones reported by
			// modules.
			bool hasMain = At(tile, true);
			viz.CleanVisualization(tile);
			if (At(tile, false) && !viz.IsTileVisualizationSuppressed(tile)) {
				tiles[tile] = viz.DrawVisualization(tile, connectivity, hasMain);
			}
		}

		/// <summary>
		/// Registers each base prefab under its list position as id, so reordering the list changes
		/// which id a prefab gets.
		/// </summary>
		private void InitBaseVisualizations() {
			if (!baseVisualizations) return;

			var visualizeations = baseVisualizations.GetVisualizations();
			for (int i = 0; i < visualizeations.Count; i++) {
				viz.RegisterVisualizationPrefab((ulong)i, visualizeations[i]);
			}
			// The list goes back to the pool here and must not be used afterwards.
			ListPool<GameObject>.Return(visualizeations);
		}

		/// <summary>
		/// Runs the cache update at once rather than deferring it.
		/// </summary>
		public void QueueTileCacheUpdate(int tile) {
			DoTileCacheUpdate(tile);
		}

		/// <summary>
		/// The graph refresh is skipped when vehicle pathfinding is off, since pathfinderGraph is
		/// then null.
		/// </summary>
		protected void DoTileCacheUpdate(int tile) {
			// Pre-update
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnPreTileCacheUpdate(tile);
			}

			// Update
			pathfinderGraph?.UpdateTile(tile);

			// Post-update
			for (int i = 0; i < modules.Count; i++) {
				modules[i].OnPostTileCacheUpdate(tile);
			}

			onTileCacheUpdate?.Invoke(tile);
		}
		#endregion

		#region Module communication
		/// <summary>
		/// Checks the layer's own bit first; modules are asked only when it is clear, and are
		/// skipped when the list has not been built yet.
		/// </summary>
		public bool At(int index, bool ignoreModules = false) {
			if (_tileMap.Get(index, 0)) return true;

			if (!ignoreModules && modules != null) {
				for (int i = 0; i < modules.Count; i++) {
					if (modules[i].Get(index)) return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if a tile can connect to another tile without validating the way between.
		/// </summary>
		public bool CanConnect(int tile1, int tile2) {
			// Block conditions check
			if (worldBlock.IsBlocked(tile1, network.checkBlockMask) || worldBlock.IsBlocked(tile2, network.checkBlockMask))
				return false;

			// Are these tiles adjacent?
			if (Tile.IsAdjacent(tile1, tile2)) {
				// con1 and con2 are single-link masks pointing from each tile to the other. Both
				// must have a registered visualization, or the link could not be drawn.
				byte con1 = Tile.GetConnectivity(tile1, tile2);
				byte con2 = Tile.GetConnectivity(tile2, tile1);
				if (!viz.HasVisualization(con1) || !viz.HasVisualization(con2))
					return false;
			}

			// Module check
			for (int i = 0; i < modules.Count; i++) {
				if (!modules[i].CanConnect(tile1, tile2)) {
					return false;
				}
			}

			return true;
		}

		public void CallOnModules(Action<ConnectivityNetworkLayerModule> action) {
			for (int i = 0; i < modules.Count; i++) {
				action(modules[i]);
			}
		}
		public void CallOnModules<TReturn>(Func<ConnectivityNetworkLayerModule, TReturn> action, Action<TReturn> valueHandler) {
			for (int i = 0; i < modules.Count; i++) {
				valueHandler(action(modules[i]));
			}
		}

		/// <summary>
		/// Short-circuit fold: in OR mode it stops at the first true and in AND mode at the first
		/// false. With no modules it returns false for OR and true for AND.
		/// </summary>
		public bool CallOnModules(Func<ConnectivityNetworkLayerModule, bool> fnc, bool orOperation) {
			bool val;
			if (orOperation) {
				val = false;
				for (int i = 0; i < modules.Count; i++) {
					val |= fnc(modules[i]);
					if (val) break;
				}
			} else {
				val = true;
				for (int i = 0; i < modules.Count; i++) {
					val &= fnc(modules[i]);
					if (!val) break;
				}
			}

			return val;
		}
		#endregion

		#region Ownership
		/// <summary>
		/// Empty tiles have no owner. When the stored byte resolves to no actor, the first module
		/// owner that resolves to an actor is returned.
		/// </summary>
		public IActor GetOwner(int tile) {
			if (!At(tile)) return null;

			IActor actor = ManagerBehaviour<ActorManager>.instance.GetActor(owners[tile]);

			if (actor == null) {
				// Check modules
				for (int i = 0; i < modules.Count; i++) {
					actor = ManagerBehaviour<ActorManager>.instance.GetActor(modules[i].GetOwner(tile));
					if (actor != null) return actor;
				}
			}

			return actor;
		}

		/// <summary>
		/// Stores the actor id as a single byte; null stores 0.
		/// </summary>
		public void SetOwner(int tile, IActor actor) {
			owners[tile] = actor == null ? (byte)0 : (byte)actor.id;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Writes the edge words, tile keys, visualization states, owner bytes and then each
		/// module's data in callOrder. Deserialize must read them in exactly this order.
		/// </summary>
		public byte[] Serialize() {
			// Early-out if don't save
			if (doNotSaveData) return new byte[0];

			using (var ms = new System.IO.MemoryStream()) {
				using (var writer = new System.IO.BinaryWriter(ms)) {
					Serializer.Serialize(writer, layerData.data);

					// Serialize tiles
					List<int> tiles = new List<int>();
					List<ConnectivityVisualizationState> vals = new List<ConnectivityVisualizationState>();
					
					foreach (var tile in this.tiles) {
						tiles.Add(tile.Key);
						vals.Add(tile.Value);
					}

					Serializer.Serialize(writer, tiles.ToArray());
					Serializer.Serialize(writer, vals.ToArray());

					// Serialize owners
					Serializer.Serialize(writer, owners);

					// Module data follows the layer data directly, so the set and order of modules
					// must match when loading.
					for (int i = 0; i < modules.Count; i++) {
						modules[i].Serialize(writer);
					}
				}
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Reads back what Serialize wrote, in the same order. With doNotSaveData set it reads
		/// nothing and the layer keeps its empty state.
		/// </summary>
		public void Deserialize(byte[] data) {
			// Early-out if don't save
			if (doNotSaveData) return;

			using (var ms = new System.IO.MemoryStream(data)) {
				using (var reader = new System.IO.BinaryReader(ms)) {
					layerData.data = (uint[])Serializer.Deserialize(reader);

					// Deserialize tiles
					tiles = new Dictionary<int, ConnectivityVisualizationState>();

					// The own-tile map is rebuilt from the saved states, and only tiles whose
					// state has drawMain set count as this layer's own.
					this._tileMap = new NBitDataMap(1);
					int[] _tiles = (int[])Serializer.Deserialize(reader);
					ConnectivityVisualizationState[] _vals = (ConnectivityVisualizationState[])Serializer.Deserialize(reader);
					for (int i = 0; i < _tiles.Length; i++) {
						tiles.Add(_tiles[i], _vals[i]);
						// Keys and states were saved as two parallel arrays, so entry i of each
						// belongs to the same tile.
						if (_vals[i].drawMain) {
							_tileMap.Set(_tiles[i], 0, true);
						}
					}

					// Deserialize owners
					owners = (byte[])Serializer.Deserialize(reader);

					for (int i = 0; i < modules.Count; i++) {
						modules[i].Deserialize(reader);
					}
				}
			}
		}

		/// <summary>
		/// Forwards to each module in callOrder, with no layer work of its own.
		/// </summary>
		public void AfterSavegameLoad() {
			for (int i = 0; i < modules.Count; i++) {
				modules[i].AfterSavegameLoad();
			}
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Allocates the per-tile containers and finds the sibling visualization component and the
		/// parent network; Initialize depends on all of these.
		/// </summary>
		public void Awake() {
			// Some initialization.
			this.tiles = new Dictionary<int, ConnectivityVisualizationState>();
			this._tileMap = new NBitDataMap(1);
			this.owners = new byte[World.SizeIndex];

			this.visualizations = GetComponent<ConnectivityNetworkLayerVisualizations>();

			this.worldBlock = World.Block;
			this.worldInstance = World.instance;
			this._network = GetComponentInParent<ConnectivityNetwork>();
		}

		/// <summary>
		/// The edge map has 2 slots per tile for Direct and 4 for Diagonal, matching the edge slots
		/// read by GetConnectivity.
		/// </summary>
		public void Initialize(byte[] savegameData) {
			this.layerData = new NBitDataMap(network.connectivityMode == ConnectivityMode.Direct ? 2 : 4);

			// Init modules
			{
				// Modules are collected from this GameObject and sorted once; that order is then
				// used by every hook.
				modules = GetComponents<ConnectivityNetworkLayerModule>()
					.OrderBy(m => m.callOrder)
					.ToList();

				InitBaseVisualizations();

				// Module visualization bits start after the connectivity mask, at 4 for Direct and
				// 8 for Diagonal. Example: Direct with module A using 2 bits gives A offset 4 and
				// the next module offset 6.
				int viz = (network.connectivityMode == ConnectivityMode.Direct ? 2 : 4) * 2;
				int addViz = 0;
				foreach (var module in modules) {
					module.Initialize(savegameData != null);
					module.SetVisualizationStateOffset(viz, addViz);
					module.RegisterVisualizationStates(this.viz);
					viz += module.visualizationBits;
					addViz += module.additionalVisualizationBits;
				}

				this.viz.InitVisualizations(modules);

				// Suppression
				foreach (var suppressor in this.viz.visualizationSuppressors) {
					// Suppressors can force a tile redraw; their event is routed to DoUpdateTile.
					suppressor.onDoTileUpdate += DoUpdateTile;
				}
			}

			// Loading runs after modules are initialized, because each module reads its own saved
			// data.
			if (savegameData != null) {
				Deserialize(savegameData);
			}

			// Pathfinding is set up last, so a loaded layer can fill its graph from the restored
			// tiles.
			InitPathfinding(savegameData != null);
		}

		/// <summary>
		/// Redraws every world tile index without refreshing the pathfinding cache or raising
		/// onTileUpdate.
		/// </summary>
		public void UpdateAllTiles() {
			for (int i = 0; i < World.SizeIndex; i++) {
				DoUpdateTile(i);
			}
		}

		/// <summary>
		/// Starts at 1 and lets each module scale or replace it by reference, in callOrder.
		/// </summary>
		public float GetMovementCoefficient(int index, byte layer) {
			float val = 1;

			for (int i = 0, c = modules.Count; i < c; i++) {
				modules[i].OnGetMovementCoefficient(index, layer, ref val);
			}

			return val;
		}

		/// <summary>
		/// Returns null for an empty tile; otherwise the plane comes from the tile's stored
		/// visualization state.
		/// </summary>
		public ConnectivityVisualizationSpecialHeightPlane GetSpecialHeightPlane(int tile) {
			if (!At(tile)) return null;
			return viz.GetSpecialHeightPlane(tiles[tile]);
		}
		#endregion
	}
}
