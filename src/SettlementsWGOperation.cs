using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Founds a settlement in every region that the resources step gave a settlement type, named
	/// after its region, using the first settlement config that supports the type, and builds its
	/// town centre on the tile with most room for it, an entrance a road can reach, residential
	/// blocks holding the houses its population needs, then twice those its population limit needs
	/// (the town's depot, market and roads take about half the blocks counted before its houses
	/// are placed), room for more houses than its population needs, most
	/// room for houses within its urban area and for the ring round it, nearest the region's
	/// centre, which moves there: the state's roads, laid after, end at the town centre's entrance.
	/// </summary>
	public class SettlementsWGOperation : WGOperation
	{
		public RangedInt initialPopulation = new RangedInt(100, 300);

		public override WGResult Execute(WGBlackboard blackboard)
		{
			if (!blackboard.TryGetValue(ResourcesWGOperation.SETTLEMENT_TYPE_MAP_BLACKBOARD_ID, out Dictionary<Region, SettlementType> settlementTypes))
			{
				return WGResult.Success();
			}

			List<SettlementConfig> configs = GameData.instance.GetAssets<SettlementConfig>();
			foreach (Region region in ManagerBehaviour<RegionManager>.instance.regions)
			{
				if (!settlementTypes.TryGetValue(region, out SettlementType type) || !type)
				{
					continue;
				}

				SettlementConfig config = configs.Find(candidate => candidate.CanSpawnType(type));
				int population = Mathf.Max(1, initialPopulation.RandomInRange(true));
				SettlementBase settlement = ManagerBehaviour<SettlementManager>.instance.CreateSettlement(region.regionName, type, population, region, config);
				int houses = Mathf.CeilToInt(population / (float)type.GetAverageHouseCapacity(settlement.tier));
				// The population limit, rolled when the world is ready, is at most the next tier's threshold.
				int limitHouses = settlement.tier.nextTier ? Mathf.CeilToInt(settlement.tier.nextTier.threshold.max / (float)type.GetAverageHouseCapacity(settlement.tier)) : houses;
				Dictionary<int, (int sites, int inBlocks)> room = region.tiles.ToDictionary(tile => tile, tile => HouseSites(settlement, region, tile));
				// The town centre's entrance, two tiles north of it, is where the state's roads end.
				region.center = region.tiles.OrderBy(tile => Crowding(region, tile, 1)).ThenBy(tile => World.Block.IsBlocked(tile + 2 * World.Size, BlockReason.CantBuildNetwork))
					.ThenBy(tile => room[tile].inBlocks < houses).ThenBy(tile => room[tile].inBlocks < 2 * limitHouses).ThenBy(tile => room[tile].sites <= houses)
					.ThenBy(tile => Crowding(region, tile, config.urbanArea.urbanAreaRadius, true)).ThenBy(tile => Crowding(region, tile, 2)).ThenBy(tile => Tile.DistanceSq(tile, region.center)).First();
				Tile.GetCoordinates(region.center, out int x, out int y);
				region.regionalBuilding = Building.Create(type.townCenterPrefab, x, y, Direction.South, settlement, null);
			}

			return WGResult.Success();
		}

		/// <summary>
		/// The tiles within the distance of the tile on both axes that are off the map, outside the
		/// region or not free to build on; for houses also those beside a tile no road may take, which
		/// the houses' residential location refuses.
		/// </summary>
		private static int Crowding(Region region, int tile, int distance, bool forHouses = false)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			return Enumerable.Range(x - distance, 2 * distance + 1).Sum(ox => Enumerable.Range(y - distance, 2 * distance + 1).Count(oy =>
				!Tile.IsValid(ox, oy) || !region.Contains(Tile.GetIndex(ox, oy)) || World.Block.IsBlocked(Tile.GetIndex(ox, oy), BlockReason.CantBuild)
				|| forHouses && Tile.dir4.Any(offset => World.Block.IsBlocked(Tile.GetIndex(ox, oy) + offset, BlockReason.CantBuildNetwork))));
		}

		/// <summary>
		/// The tiles within the urban area round the tile, in the region and free to build on, where
		/// the town's planner takes a house with its residential block round it, with the town centre's
		/// footprint on the tile counted as built on, and the houses that those sites' blocks hold.
		/// </summary>
		private static (int sites, int inBlocks) HouseSites(SettlementBase settlement, Region region, int tile)
		{
			int radius = settlement.config.urbanArea.urbanAreaRadius;
			Building house = settlement.type.GetHousePrefabs(settlement.tier)[0];
			var taken = new List<int>();
			settlement.type.townCenterPrefab.topology.GetAffectedTiles(tile, Direction.South, taken);
			BlockReason[] blocked = taken.Select(site => World.Block.blocked[site]).ToArray();
			taken.ForEach(site => World.Block.blocked[site] |= BlockReason.Building);
			Tile.GetCoordinates(tile, out int x, out int y);
			List<int> sites = Enumerable.Range(x - radius, 2 * radius + 1).SelectMany(ox => Enumerable.Range(y - radius, 2 * radius + 1).Where(oy => Tile.IsValid(ox, oy)).Select(oy => Tile.GetIndex(ox, oy))).Where(site =>
				Mathf.CeilToInt(Tile.Distance(tile, site)) <= radius && region.Contains(site) && !World.Block.IsBlocked(site, BlockReason.CantBuild)
				&& settlement.urbanPlanner.ValidateTile(site) && settlement.urbanPlanner.CanPlaceBlockAroundBuilding(house, site, Direction.South)).OrderBy(site => Tile.DistanceSq(tile, site)).ToList();
			(int sites, int inBlocks) room = (sites.Count, BlockRoom(settlement, house, sites));
			for (int i = 0; i < taken.Count; i++)
			{
				World.Block.blocked[taken[i]] = blocked[i];
			}

			return room;
		}

		/// <summary>
		/// The houses that the residential blocks round the sites hold, a block round the nearest site
		/// first, as the planner takes them, each on ground that no block before it nor its street took.
		/// </summary>
		private static int BlockRoom(SettlementBase settlement, Building house, List<int> sites)
		{
			var taken = new HashSet<int>();
			int room = 0;
			ResidentialBlockPlanner planner = settlement.GetComponent<ResidentialBlockPlanner>();
			foreach (int site in sites.Where(site => !taken.Contains(site)))
			{
				List<int> street = planner.TryGetBlockPath(house, site, Direction.South);
				List<Int2> ring = street.Select(Tile.GetCoordinates).ToList();
				int minX = ring.Min(c => c.x), maxX = ring.Max(c => c.x), minY = ring.Min(c => c.y), maxY = ring.Max(c => c.y);
				List<int> block = Enumerable.Range(minX + 1, maxX - minX - 1).SelectMany(bx => Enumerable.Range(minY + 1, maxY - minY - 1).Select(by => Tile.GetIndex(bx, by))).ToList();
				if (!block.Any(taken.Contains))
				{
					room += block.Count(blockTile => !World.Block.IsBlocked(blockTile, BlockReason.CantBuild));
					taken.UnionWith(block.Concat(street));
				}

				ListPool<int>.Return(street);
			}

			return room;
		}
	}
}
