/*
 * Rebuilds a world from exported world data: regions, resources, settlements, network paths,
 * buildings and the state. Execute first builds each region's tiles and borders, creates the
 * region and optionally grants the player a full permit, then queues the remaining steps as one
 * main-thread action. Later steps look up objects made by earlier ones through three dictionaries:
 * regions by exported region, settlements by name and buildings by guid. This is why the order is
 * fixed: resources before sites, settlements before roads and buildings, buildings before manual
 * destinations, and roads before wormholes. The dictionaries are set to null at the end, so the
 * helpers only work inside that action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Import World")]
	public class ImportWorldWGOperation : ImportWGOperation
	{
		[GameDataObjectProperty(typeof(Building))]
		public Building statePrefab;

		/// <summary>
		/// When true, every imported region grants the local player the full permit, whatever the
		/// exported flag says.
		/// </summary>
		public bool grantAllPermits = false;

		private Dictionary<WorldData.ExportedRegion, Region> _regionsByExportedRegion;
		private Dictionary<string, SettlementBase> _settlementsByName;
		private Dictionary<string, Building> _buildingsByGuid;
		/// <summary>
		/// Searched for a config able to spawn the settlement type when an exported settlement
		/// comes without one.
		/// </summary>
		private List<SettlementConfig> _settlementConfigs = new List<SettlementConfig>();

		public override WGResult Execute(WGBlackboard blackboard)
		{

			_regionsByExportedRegion = new Dictionary<WorldData.ExportedRegion, Region>();
			_settlementsByName = new Dictionary<string, SettlementBase>();
			_buildingsByGuid = new Dictionary<string, Building>();

			foreach (WorldData.ExportedRegion exportedRegion in worldData.regions)
			{
				Int2 exportedCenterCoords = Tile.GetCoordinates(exportedRegion.center);
				WGRegionData region = new WGRegionData(exportedCenterCoords);
				foreach (int tile in exportedRegion.tiles)
				{
					region.AddTile(tile);
				}

				// Borders are generated here because CreateRegion takes the tiles and borders
				// together.
				region.GenerateBorders(0.5f);

				Region regionObject = ManagerBehaviour<RegionManager>.instance
					.CreateRegion(string.Empty, Tile.GetIndex(region.center), region.tiles, region.borders);

				_regionsByExportedRegion[exportedRegion] = regionObject;

				if (grantAllPermits || exportedRegion.grantPermitToPlayer)
				{
					ManagerBehaviour<PermitManager>.instance.GrantPermitToActor(regionObject,
						ManagerBehaviour<PermitManager>.instance.fullPermit, Player.localPlayer);
				}
			}

			EnqueueMainThreadAction(() =>
			{
				ManagerBehaviour<TrafficManager>.instance.Initialize(false);

				CreateResources();

				CreateRegions();

				PlaceRoadsWithoutWormholes();

				PlaceBuildings();

				SetupManualDestinations();

				PlaceWormholes();

				CreateState();

				// After this, any helper that reads these lookups would find them null.
				_buildingsByGuid = null;
				_settlementsByName = null;
				_regionsByExportedRegion = null;
			});

			return WGResult.Success();
		}

		/// <summary>
		/// CreateRegions later finds these nodes by tile to assemble resource sites, so this must
		/// run first.
		/// </summary>
		private void CreateResources()
		{
			foreach (WorldData.ExportedResource resource in worldData.resources)
			{
				ResourceNode.Create(resource.prefab, resource.tile);
			}
		}

		private void CreateRegions()
		{
			foreach (WorldData.ExportedRegion exportedRegion in worldData.regions)
			{
				Region region = _regionsByExportedRegion[exportedRegion];

				foreach (WorldData.ExportedResourceSite exportedSite in exportedRegion.sites)
				{
					ResourceSite site = new ResourceSite(exportedSite.resource);
					foreach (int nodeTile in exportedSite.nodeTiles)
					{
						ResourceNode node = ManagerBehaviour<World>.instance.resourceNodes.GetResource(nodeTile);
						// A node tile with no resource is logged and skipped, and the rest of the
						// site is still built.
						if (!node)
						{
							Debug.LogError($"No resource at node index {nodeTile}.");
							continue;
						}

						site.nodes.Add(node);
						node.resourceSite = site;

					}

					// A site left with no nodes is logged and never added to the region.
					if (site.nodes.Count == 0)
					{
						Debug.LogError($"World data contained site with no resources.");
						continue;
					}

					// Center and amount are set only after the nodes are attached, and then the
					// site is initialized against its owning region.
					site.center = exportedSite.center;
					site.SetAmount(exportedSite.amount);
					site.Initialize(region, true);

					region.resourceSites.Add(site);
				}

				if (exportedRegion.hasSettlement)
				{
					if (!exportedRegion.config)
					{
						// Safeguard in case no settlement config is set; exported world data should always
						//  come with valid setups
						exportedRegion.config =
							_settlementConfigs
								.FindAll(sc => sc.CanSpawnType(exportedRegion.settlementType))
								.RandomItem();
					}

					// The settlement is registered under its own name. A later settlement with the
					// same name replaces the entry, so roads and buildings naming it resolve to
					// the last one.
					region.settlement = ManagerBehaviour<SettlementManager>.instance.CreateSettlement(exportedRegion.settlementName,
						exportedRegion.settlementType, exportedRegion.settlementPopulation, region, exportedRegion.config);

					_settlementsByName[region.settlement.settlementName] = region.settlement;
				}
			}
		}

		private void PlaceRoadsWithoutWormholes()
		{
			// The main road network defaults to the state as owner. Each additional network also
			// gets a null default owner, which GetActor keeps unless the road list names a
			// settlement or "State"; networks the manager does not know are skipped.
			PlaceRoadsWithoutWormholes(ConnectivityNetworks.Road, worldData.roads, State.instance);

			if (worldData.additionalConnections != null)
			{
				foreach (WorldData.ExportedAdditionalConnections additionalConnection in worldData
					.additionalConnections)
				{
					ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance
						.GetNetwork(additionalConnection.network);

					if (!network)
					{
						continue;
					}

					PlaceRoadsWithoutWormholes(network, additionalConnection.connections);
				}
			}
		}

		/// <summary>
		/// The roads, tiers and connectivity arrays are read by the same index. Tiers may be empty,
		/// but connectivity needs an entry for every road tile.
		/// </summary>
		private void PlaceRoadsWithoutWormholes(ConnectivityNetwork network,
			WorldData.ExportedRoadList[] connections, IActor defaultActor = null)
		{
			TierModule tierModule = network.realityLayer.GetComponent<TierModule>();

			foreach (WorldData.ExportedRoadList roadList in connections)
			{
				int[] roads = roadList.roads;
				int[] tiers = roadList.tiers;
				byte[] connectivity = roadList.connectivity;
				IActor actor = GetActor(roadList.settlement, defaultActor);

				// NOTE: The connectivity of the tiles have to be only set once we're done placing all roads
				//  outside of their settlement. Otherwise, it would break city lines.
				List<int> pathsInSettlement = new List<int>();
				// Each unblocked road tile is placed as a one-tile path. Tiles blocked for
				// networks are skipped in both passes.
				for (int i = 0; i < roads.Length; i++)
				{
					int tileIndex = roads[i];
					if (World.Block.IsBlocked(tileIndex, BlockReason.CantBuildNetwork))
					{
						continue;
					}

					pathsInSettlement.Add(tileIndex);
					network.realityLayer.PlacePath(pathsInSettlement, actor);
					if (tiers.Length > 0 && tierModule)
					{
						// The tier is cast to byte, so a value above 255 wraps.
						tierModule.SetTier(tileIndex, (byte)tiers[i]);
					}

					pathsInSettlement.Clear();
				}

				// Now that we've placed all the roads, let's set the connectivity
				for (int i = 0; i < roads.Length; ++i)
				{
					int index = roads[i];
					if (World.Block.IsBlocked(index, BlockReason.CantBuildNetwork))
					{
						continue;
					}

					Tile.GetCoordinates(index, out int x, out int y);

					// Each tile's exported connectivity byte is applied and the tile refreshed,
					// only after every path of this list exists.
					network.realityLayer.SetConnectivity(x, y, connectivity[i]);
					network.realityLayer.UpdateTile(roads[i]);
				}
			}
		}

		/// <summary>
		/// The owner is the local player, otherwise the named settlement, otherwise the state. A
		/// settlement name or context guid not already in the lookups makes the dictionary indexer
		/// throw. A context must therefore name a building listed earlier.
		/// </summary>
		private void PlaceBuildings()
		{
			foreach (WorldData.ExportedBuilding exportedBuilding in worldData.buildings)
			{
				if (!exportedBuilding.prefab)
				{
					continue;
				}

				Tile.GetCoordinates(exportedBuilding.tile, out int x, out int y);

				IActor owner;
				if (exportedBuilding.playerOwned)
				{
					owner = Player.localPlayer;
				}
				else if (!string.IsNullOrEmpty(exportedBuilding.settlement))
				{
					owner = _settlementsByName[exportedBuilding.settlement];
				}
				else
				{
					owner = State.instance;
				}

				GameObject context = null;
				if (!string.IsNullOrEmpty(exportedBuilding.context))
				{
					context = _buildingsByGuid[exportedBuilding.context].gameObject;
				}

				Building building =
					Building.Create(exportedBuilding.prefab, x, y, (Direction)exportedBuilding.rotation, owner, context);

				_buildingsByGuid[exportedBuilding.guid] = building;

				// OnBuilt receivers are invoked only for settlement-owned buildings. A town center
				// among them becomes the settlement region's regional building.
				if (owner is Settlement settlement)
				{
					Utils.Invoke<Building, IBuildingBuiltCallbackReceiver>(building,
						(receiver, built) => receiver.OnBuilt(built));

					if (exportedBuilding.prefab.GetComponent<TownCenter>())
					{
						settlement.region.regionalBuilding = building;
					}
				}
				else if (exportedBuilding.prefab.GetComponent<RegionCenter>())
				{
					// NOTE: `Region` overwrite of `GetBuildings` or `GetOwnedBuildings` does not provide the state
					//  and therefore is never hit, so the building won't be returned.
					ManagerBehaviour<RegionManager>.instance.GetRegionByTile(exportedBuilding.tile).regionalBuilding =
						building;
				}

				// The recipe is applied only when the placed building has a RecipeUser.
				if (exportedBuilding.recipe)
				{
					RecipeUser recipeUser = building.GetComponent<RecipeUser>();
					if (recipeUser)
					{
						recipeUser.currentRecipe = exportedBuilding.recipe;
					}
				}

				// Each listed product is put into storage as one unit. Without a storage
				// component, continue skips the remaining steps for this building, including the
				// headquarters check below.
				if (exportedBuilding.storage.Length > 0)
				{
					if (!(building.GetComponent<IProductStorage>() is IProductStorage storage))
					{
						continue;
					}

					foreach (ProductDefinition product in exportedBuilding.storage)
					{
						storage.Put(product, 1, null);
					}
				}

				if (exportedBuilding.playerOwned && building.GetComponent<Headquarters>())
				{
					Player.localPlayer.hq = building;
				}
			}
		}

		/// <summary>
		/// This runs after PlaceBuildings, so the walk below sees building blocks as well as roads
		/// already on the network.
		/// </summary>
		private void PlaceWormholes()
		{
			PlaceWormholes(ConnectivityNetworks.Road, worldData.roads, State.instance);

			if (worldData.additionalConnections != null)
			{
				foreach (WorldData.ExportedAdditionalConnections additionalConnection in worldData
					.additionalConnections)
				{
					ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance
						.GetNetwork(additionalConnection.network);

					if (!network)
					{
						continue;
					}

					PlaceWormholes(network, additionalConnection.connections);
				}
			}
		}

		private void PlaceWormholes(ConnectivityNetwork network,
			WorldData.ExportedRoadList[] connections, IActor defaultActor = null)
		{
			foreach (WorldData.ExportedRoadList roadList in connections)
			{
				int[] roads = roadList.roads;
				List<int> pathsBetweenRegions = new List<int>(2);
				IActor actor = GetActor(roadList.settlement, defaultActor);
				// Consecutive road tiles that are not adjacent but lie in a line along one of the
				// four directions (dir < 4) are checked by stepping from x1 toward x2. If every
				// tile between them is free of buildings and not on the network, a two-tile path
				// links x1 and x2 directly. For example, with two tiles between them, both must be
				// free. Adjacent pairs never get a link.
				for (int i = 0; i < roads.Length - 1; i++)
				{
					int x1 = roads[i];
					int x2 = roads[i + 1];
					byte dir = Tile.GetDirectionNonAdjacent(x1, x2);
					bool warpPath = !Tile.IsAdjacent(x1, x2) && dir < 4;

					int tile = x1;
					while (warpPath)
					{
						tile += Tile.dir4[dir];
						if (tile == x2)
						{
							break;
						}

						warpPath = !World.Block.IsBlocked(tile, BlockReason.Building) && !network.At(tile);
					}

					if (warpPath)
					{
						pathsBetweenRegions.Add(x1);
						pathsBetweenRegions.Add(x2);
						network.realityLayer.PlacePath(pathsBetweenRegions, actor);
						pathsBetweenRegions.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Slots are filled in exported order. The manager must have at least as many slots as
		/// exported entries, and each destination guid must name a placed building.
		/// </summary>
		private void SetupManualDestinations()
		{
			foreach (WorldData.ExportedBuilding exportedBuilding in worldData.buildings)
			{
				if (exportedBuilding.manualDestinations.Length <= 0)
				{
					continue;
				}

				Building building = _buildingsByGuid[exportedBuilding.guid];

				ManualDestinationManager manager = building.GetComponent<ManualDestinationManager>();
				if (!manager)
				{
					continue;
				}

				for (int i = 0; i < exportedBuilding.manualDestinations.Length; i++)
				{
					WorldData.ExportedJob exportedDestination = exportedBuilding.manualDestinations[i];
					ManualDestinationSlot slot = manager.slots[i];
					slot.destinationManager = manager;
					slot.destination = _buildingsByGuid[exportedDestination.destination].logistics;
					slot.product = exportedDestination.product;
				}
			}
		}

		/// <summary>
		/// The name "State" maps to the state, and an empty name keeps the default. An unknown name
		/// is logged, and the default is returned.
		/// </summary>
		private IActor GetActor(string settlementName, IActor defaultActor = null)
		{
			IActor ret = defaultActor;

			if (settlementName == "State")
			{
				ret = State.instance;
			}
			else if (!string.IsNullOrEmpty(settlementName))
			{
				if (_settlementsByName.TryGetValue(settlementName, out SettlementBase settlement))
				{
					ret = settlement;
				}
				else
				{
					Debug.LogError($"Could not find a settlement with name: {settlementName}");
				}
			}

			return ret;
		}

		private void CreateState()
		{
			// Falls back to the game data asset named "State". If that is missing too, no state
			// connections are added and no state building is created.
			if (!statePrefab)
			{
				statePrefab = GameData.instance.GetAsset<Building>("State");
				if (!statePrefab)
				{
					return;
				}
			}

			foreach (int tile in worldData.stateConnections)
			{
				State.instance.AddStateConnection(tile);
			}

			State.CreateBuilding(statePrefab);
		}
	}
}
