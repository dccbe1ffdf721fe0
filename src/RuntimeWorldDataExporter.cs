/*
 * Reads the live world from its managers into a new WorldData instance created on each call.
 * Terrain arrays are copied first. Resource nodes are indexed by tile so that regions can refer to
 * their sites' nodes by tile index. Roads and every other network are grouped by owner. Buildings
 * are filtered once, so jobs only point at buildings in the same export.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Captures the running world as WorldData, in the form ImportWorldWGOperation builds a world
	/// from: terrain, regions with their sites and settlements, resources, networks with their
	/// owners, and the buildings of the local player, the settlements and the state. Buildings of
	/// other companies are left out, as an import has no owner for them.
	/// </summary>
	public static class RuntimeWorldDataExporter
	{
		public static WorldData ExportWorld()
		{
			World world = ManagerBehaviour<World>.instance;
			WorldData worldData = ScriptableObject.CreateInstance<WorldData>();
			worldData.height.AddRange(world.height.heights);
			worldData.water.AddRange(world.water.water);
			// Each biome is cast to a byte, keeping only its low 8 bits.
			worldData.biomes.AddRange(world.biomes.biomes.Select(b => (byte)b));

			Dictionary<ResourceNode, int> nodeTiles = new Dictionary<ResourceNode, int>();
			List<WorldData.ExportedResource> resources = new List<WorldData.ExportedResource>();
			ResourceNode[] nodes = World.ResourceNodes.resourceNodes;
			// The node array is indexed by tile, so a node's position is its index, and empty
			// tiles are skipped.
			for (int tile = 0; tile < nodes.Length; tile++)
			{
				if (nodes[tile])
				{
					// This map lets ExportRegion turn site nodes into tile indices.
					nodeTiles[nodes[tile]] = tile;
					resources.Add(new WorldData.ExportedResource { prefab = nodes[tile].prefab, tile = tile });
				}
			}
			worldData.resources = resources.ToArray();
			worldData.regions = ManagerBehaviour<RegionManager>.instance.regions.Select(r => ExportRegion(r, nodeTiles)).ToArray();

			// Roads get their own field. Every other registered network goes to
			// additionalConnections, keyed by its network name.
			worldData.roads = ExportNetwork(ConnectivityNetworks.Road);
			worldData.additionalConnections = ManagerBehaviour<ConnectivityNetworkManager>.instance.networks.Values
				.Where(n => n != ConnectivityNetworks.Road)
				.Select(n => new WorldData.ExportedAdditionalConnections { network = n.networkName, connections = ExportNetwork(n) })
				.ToArray();

			// The list is filtered once and reused, so manual destinations can be limited to
			// buildings that are also in this export.
			List<Building> buildings = ManagerBehaviour<BuildingManager>.instance.buildingsList.Where(IsExported).ToList();
			worldData.buildings = buildings.Select(b => ExportBuilding(b, buildings)).ToArray();
			worldData.stateConnections = State.instance.stateConnections.ToArray();
			return worldData;
		}

		private static WorldData.ExportedRegion ExportRegion(Region region, Dictionary<ResourceNode, int> nodeTiles)
		{
			// grantPermitToPlayer records whether the local player holds the full permit for the
			// region. Site nodes missing from the tile map are dropped instead of failing the
			// lookup.
			WorldData.ExportedRegion exported = new WorldData.ExportedRegion
			{
				center = region.center,
				tiles = region.tiles.ToArray(),
				grantPermitToPlayer = ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(Player.localPlayer, region, ManagerBehaviour<PermitManager>.instance.fullPermit),
				sites = region.resourceSites.Select(s => new WorldData.ExportedResourceSite
				{
					resource = s.resource,
					center = s.center,
					amount = s.resourceAmount,
					nodeTiles = s.nodes.Where(nodeTiles.ContainsKey).Select(n => nodeTiles[n]).ToArray()
				}).ToArray()
			};
			SettlementBase settlement = region.settlement;
			// Without a settlement the settlement fields are left unset and hasSettlement stays
			// false.
			if (settlement != null)
			{
				exported.hasSettlement = true;
				exported.settlementName = settlement.settlementName;
				exported.settlementType = settlement.type;
				exported.settlementPopulation = settlement.population;
				exported.config = settlement.config;
			}
			return exported;
		}

		/// <summary>
		/// One road list per owner: a settlement by name, "State" for the state, empty for others.
		/// </summary>
		private static WorldData.ExportedRoadList[] ExportNetwork(ConnectivityNetwork network)
		{
			ConnectivityNetworkLayer layer = network.realityLayer;
			TierModule tierModule = layer.GetComponent<TierModule>();
			// Tiles owned by a settlement named A (4 and 9) and by the state (12) give two lists:
			// "A" with 4 and 9, and "State" with 12. Without a TierModule the tiers array is empty
			// instead of matching roads in length.
			return layer.GetAllTiles()
				.GroupBy(t => GetOwnerName(layer.GetOwner(t)))
				.Select(g => new WorldData.ExportedRoadList
				{
					settlement = g.Key,
					roads = g.ToArray(),
					tiers = tierModule ? g.Select(t => (int)tierModule.GetTier(t)).ToArray() : new int[0],
					connectivity = g.Select(t => layer.GetConnectivity(t)).ToArray()
				})
				.ToArray();
		}

		private static string GetOwnerName(IActor owner)
		{
			if (owner is State)
			{
				return "State";
			}
			return owner is SettlementBase settlement ? settlement.settlementName : string.Empty;
		}

		private static bool IsExported(Building building)
		{
			// The state building itself is never exported.
			if (!building || building == State.instance.stateBuilding)
			{
				return false;
			}
			IActor owner = building.buildingOwner;
			return owner == Player.localPlayer || owner is SettlementBase || owner is State;
		}

		private static WorldData.ExportedBuilding ExportBuilding(Building building, List<Building> exportedBuildings)
		{
			RecipeUser recipeUser = building.GetComponent<RecipeUser>();
			ManualDestinationManager destinations = building.GetComponent<ManualDestinationManager>();
			// Manual destination slots are kept only when their destination's building is in this
			// export, each referring to it by GUID. Buildings without a ManualDestinationManager
			// get an empty job list.
			return new WorldData.ExportedBuilding
			{
				guid = GetGuid(building),
				prefab = building.prefab,
				tile = building.tile,
				rotation = (int)building.rotation,
				playerOwned = building.buildingOwner == Player.localPlayer,
				settlement = building.buildingOwner is SettlementBase settlement ? settlement.settlementName : string.Empty,
				context = string.Empty,
				recipe = recipeUser ? recipeUser.currentRecipe : null,
				storage = ExportStorage(building.storage),
				manualDestinations = destinations
					? destinations.slots
						.Where(s => s.destination && exportedBuildings.Contains(s.destination.building))
						.Select(s => new WorldData.ExportedJob { destination = GetGuid(s.destination.building), product = s.product })
						.ToArray()
					: new WorldData.ExportedJob[0]
			};
		}

		/// <summary>
		/// One entry per stored unit, as the import puts one unit per entry.
		/// </summary>
		private static ProductDefinition[] ExportStorage(IProductStorage storage)
		{
			List<ProductDefinition> stored = new List<ProductDefinition>();
			if (storage == null)
			{
				return stored.ToArray();
			}
			// Every product asset is counted. For example, 3 wood and 2 stone give five entries,
			// and a null storage gives none.
			foreach (ProductDefinition product in GameData.instance.GetAssets<ProductDefinition>())
			{
				int count = storage.Count(product);
				for (int i = 0; i < count; i++)
				{
					stored.Add(product);
				}
			}
			return stored.ToArray();
		}

		private static string GetGuid(Building building)
		{
			// GUIDs come from GuidMapper, so a job's destination matches the guid written for that
			// building in its own entry.
			return GuidMapper.instance.GetGUIDForObject(building).ToString();
		}
	}
}
