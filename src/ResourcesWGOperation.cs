/*
 * Assigns a region type to every region, places land and then water resource sites in each region,
 * and stores each region's settlement type on the blackboard. Execute picks the types first
 * because both spawn passes read the region-to-type map. The two passes share one ResourceSpawner.
 * The land pass resets it with a fresh pool of valid tiles once per region, and the water pass
 * does so once per region and resource. Site counts come from GetRandomResourceAmount, which draws
 * from world.deterministicRandom, as region type picking does.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace BelnoTor {
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Resources")]
    public class ResourcesWGOperation : WGOperation {
        /// <summary>
        /// Per-type settings: minCoverage is the fraction of all regions that PickRegionTypes must
        /// give this type before random picks start, and resources lists what a region of this type
        /// spawns.
        /// </summary>
        [Serializable]
        public class RegionType {
            [GameDataObjectProperty((string)null)]
            public SettlementType settlementType;
        
            [Range(0f, 1f)]
            public float minCoverage;
        
            public List<ResourceSpawnInfo> resources;
        }

        /// <summary>
        /// chance is the probability of rolling a scaled random amount instead of using minAmount;
        /// see GetRandomResourceAmount.
        /// </summary>
        [Serializable]
        public class ResourceSpawnInfo {
            [GameDataObjectProperty((string)null)]
            public ResourceNode resource;

            [Range(0f, 1f)]
            public float chance;
            public int minAmount;
        }

        /// <summary>
        /// Key under which Execute stores the Dictionary&lt;Region, SettlementType&gt; built from
        /// the chosen region types.
        /// </summary>
        public const string SETTLEMENT_TYPE_MAP_BLACKBOARD_ID = "SETTLEMENT_TYPE_MAP_BLACKBOARD_ID";

        /// <summary>
        /// Index into amountMap whose factor scales every random resource amount.
        /// </summary>
        public int amountIndex = 2;
        public List<float> amountMap;

        public List<RegionType> regionTypes;
        public int minDistanceToRegionCenter = 30;

        public int minWaterDepth = 3;
        public int minDistanceBetweenWaterResources = 50;

        /// <summary>
        /// Passed unchanged to the ResourceSpawner constructor.
        /// </summary>
        public int panic = 1000;
        /// <summary>
        /// Indexed by the difficulty's resourceDifficultyIndex to get the base min and max amounts
        /// before scaling.
        /// </summary>
        public List<RangedInt> resourceFrequency;
        
        public int minDistanceToRuins = 30;
        /// <summary>
        /// Ruin center tiles read from the blackboard at the start of Execute; while null,
        /// TooCloseToRuins rejects nothing.
        /// </summary>
        private List<int> _ruinCenters;

        public override WGResult Execute(WGBlackboard blackboard) {
            blackboard.TryGetValue("RUIN_CENTERS_BLACKBOARD_ID", out _ruinCenters);
            
            ResourceSpawner resourceSpawner = new ResourceSpawner(minWaterDepth, panic);

            Dictionary<Region, RegionType> regionTypeMap = PickRegionTypes();
            
            SpawnLandResources(resourceSpawner, regionTypeMap);
            SpawnWaterResources(resourceSpawner, regionTypeMap);

            // Only each region's settlement type is published; the chosen resource lists stay
            // inside this operation.
            Dictionary<Region, SettlementType> settlementTypeMap = new Dictionary<Region, SettlementType>();
            foreach (KeyValuePair<Region, RegionType> entry in regionTypeMap) {
                settlementTypeMap[entry.Key] = entry.Value.settlementType;
            }
            blackboard[SETTLEMENT_TYPE_MAP_BLACKBOARD_ID] = settlementTypeMap;

            return WGResult.Success();
        }

        private Dictionary<Region, RegionType> PickRegionTypes() {
            List<Region> regions = ManagerBehaviour<RegionManager>.instance.regions.ToList();
            Dictionary<RegionType, int> coverageMap = new Dictionary<RegionType, int>();

            foreach (RegionType regionType in regionTypes) {
                // Every type is owed at least one region, even with minCoverage 0; for 10 regions
                // and minCoverage 0.25 the count is ceil(2.5) = 3.
                int count = Mathf.Max(1, Mathf.CeilToInt(regions.Count * regionType.minCoverage));
                coverageMap[regionType] = count;
            }

            var output = new Dictionary<Region, RegionType>();
            // Regions are handed out in list order, so the first regions fill the quotas of the
            // first types; if the quotas add up to more than the region count, types late in the
            // list can get fewer regions than their minimum, or none.
            foreach (Region region in regions) {
                output[region] = PickRegionType(coverageMap);
            }

            return output;
        }

        private RegionType PickRegionType(Dictionary<RegionType, int> coverageMap) {
            // Before we can pick any random region type, the ensure that each region type gets used at least N times,
            // depending on the list's coverage values.
            foreach (RegionType regionType in regionTypes) {
                // Returns the first type in list order that is still owed regions, so one type's
                // quota is filled before the next starts; for quotas A=3 and B=1 the picks are A,
                // A, A, B and then random.
                if (coverageMap.TryGetValue(regionType, out int count)) {
                    --count;
                    if (count <= 0) {
                        // No longer need to pick this region type.
                        coverageMap.Remove(regionType);
                    } else {
                        coverageMap[regionType] = count;
                    }
                    return regionType;
                }
            }
        
            // Once all types have been used up to their min amount, we can use them randomly.
            int index = world.deterministicRandom.Next(0, regionTypes.Count - 1);
            return regionTypes[index];
        }

        private void SpawnLandResources(ResourceSpawner resourceSpawner, Dictionary<Region, RegionType> regionTypeMap) {
            Stopwatch stopwatch = Stopwatch.StartNew();
            
            // Reused for every region and cleared at the start of each.
            HashSet<int> validTiles = new HashSet<int>();
            // Distances are compared squared; with 30 the limit is 900, so a tile 29 away (841) is
            // rejected and one exactly 30 away is kept.
            int minDistanceToRegionCenterSq = minDistanceToRegionCenter * minDistanceToRegionCenter;
            
            // Prepare a list of valid tiles for spawning each resource site. A tile is valid if it's not water, no
            // other site is currently occupying it, and it isn't too close to the center of the region.
            foreach (KeyValuePair<Region, RegionType> regionTypeEntry in regionTypeMap) {
                validTiles.Clear();
                RegionType regionType = regionTypeEntry.Value;

                // If the current region has no resources, skip it.
                if (regionType.resources.Count <= 0) {
                    continue;
                }

                Region region = regionTypeEntry.Key;
                WorldBlock worldBlock = world.block;
                WorldWater worldWater = world.water;

                // Each batch filters into its own list and merges it under one lock, since HashSet
                // is not thread-safe and a lock per tile would serialize the loop.
                Parallel.For(region.tiles.count, WORLD_PARALLEL_BATCH_SIZE_2, (start, count) => {
                    List<int> tiles = new List<int>(WORLD_PARALLEL_BATCH_SIZE_2);
                    for (int i = start; i < count; ++i) {
                        int tile = region.tiles[i];
                        if (Tile.IsBorder(tile) || worldBlock.IsBlocked(tile, BlockReason.CantBuild) 
                            || worldWater.IsWater(tile) || Mathf.CeilToInt(Tile.DistanceSq(tile, region.center)) < minDistanceToRegionCenterSq 
                            || TooCloseToRuins(tile)) {
                            continue;
                        }
                        tiles.Add(tile);
                    }

                    lock (validTiles) {
                        validTiles.AddRange(tiles);
                    }
                });
                
                // One reset per region: all land resources of this region draw from the same pool.
                resourceSpawner.Reset(validTiles);

                // Spawn the region's resources.
                foreach (ResourceSpawnInfo resourceSpawnInfo in regionType.resources) {
                    ResourceNode resource = resourceSpawnInfo.resource;

                    if (!resource.generation.canSpawnOnLand) {
                        continue;
                    }

                    // The amount is rolled only for resources that can spawn on land, so skipped
                    // resources consume no random numbers.
                    int amount = GetRandomResourceAmount(resourceSpawnInfo);

                    for (int i = 0; i < amount; i++) {
                        ResourceSite resourceSite = new ResourceSite(resource);
                        // A failed placement drops the site, so a region can end up with fewer
                        // sites than the rolled amount.
                        bool success = resourceSpawner.PlaceResourceSite(resourceSite);
                        if (success) {
                            region.AddResourceSite(resourceSite);
                        }
                    }
                }
            }
            
            UnityEngine.Debug.Log($"Land resource placement completed in {stopwatch.Elapsed.TotalSeconds:0.000} seconds.");
        }

        private bool TooCloseToRuins(int tile) {
            if (_ruinCenters == null) return false;

            int minDistanceToRuinsSq = minDistanceToRuins * minDistanceToRuins;
            // Scans every ruin center for each tested tile and stops at the first one closer than
            // minDistanceToRuins.
            foreach (int ruinCenter in _ruinCenters) {
                if (Tile.DistanceSq(tile, ruinCenter) < minDistanceToRuinsSq) {
                    return true;
                }
            }

            return false;
        }

        private int GetRandomResourceAmount(ResourceSpawnInfo spawnInfo) {
            // Without a successful roll the result is exactly minAmount, which may be zero.
            int amount = spawnInfo.minAmount;

            if (world.deterministicRandom.NextDouble() < spawnInfo.chance) {
                int resourceDifficultyIndex = ManagerBehaviour<GameParametersManager>.instance.difficulty.resourceDifficultyIndex;
                RangedInt resourceFrequency = this.resourceFrequency[resourceDifficultyIndex];
                // Example: a frequency of 2 to 4, an amountMap factor of 1.5 and a resource
                // multiplier of 1 give randomMin 3 and randomMax 6, and the draw is Next(3, 7).
                float amountMultiplier = amountMap[amountIndex] * spawnInfo.resource.generation.spawnedAmountMultiplier;
                int randomMin = Mathf.RoundToInt(resourceFrequency.min * amountMultiplier);
                int randomMax = Mathf.RoundToInt(resourceFrequency.max * amountMultiplier);
                amount = world.deterministicRandom.Next(randomMin, randomMax + 1);
                // Keeps a successful roll from yielding zero sites when scaling rounds both bounds
                // down; a combined multiplier of 0.1 turns 2 to 4 into 0 to 0.
                amount = Mathf.Max(amount, 1);
            }

            return amount;
        }

        private void SpawnWaterResources(ResourceSpawner resourceSpawner, Dictionary<Region, RegionType> 
            regionData) {
            Stopwatch stopwatch = Stopwatch.StartNew();
            
            // A water tile qualifies only if the highest point of its edge stays below this; with
            // minWaterDepth 3 the limit is 12 - 3 = 9.
            int maxWaterTerrainHeight = 12 - minWaterDepth;

            HashSet<int> validTiles = new HashSet<int>();

            foreach (KeyValuePair<Region, RegionType> regionKVP in regionData) {
                Region region = regionKVP.Key;

                // Unlike the land pass, the pool is rebuilt for every resource entry, so tiles
                // removed around placed sites only stay removed for the rest of the current
                // resource's loop.
                foreach (ResourceSpawnInfo spawnInfo in regionKVP.Value.resources) {
                    ResourceNode resource = spawnInfo.resource;

                    if (!resource.generation.canSpawnOnWater) {
                        continue;
                    }

                    // Populate validTiles list for spawning each site.
                    validTiles.Clear();

                    WorldWater worldWater = world.water;
                    WorldHeight worldHeight = world.height;

                    Parallel.For(region.tiles.count, WORLD_PARALLEL_BATCH_SIZE, (start, count) => {
                        List<int> tiles = new List<int>(WORLD_PARALLEL_BATCH_SIZE);

                        for (int i = start; i < count; ++i) {
                            int tile = region.tiles[i];
                            if (Tile.IsBorder(tile) || !worldWater.IsWater(tile) || worldHeight.GetEdgeMaxHeight(TileEdge.GetIndex(tile)) >= maxWaterTerrainHeight) {
                                continue;
                            }
                            tiles.Add(tile);
                        }

                        lock (validTiles) {
                            validTiles.AddRange(tiles);
                        }
                    });

                    // Reset with this region's qualifying water tiles before this resource's sites
                    // are placed.
                    resourceSpawner.Reset(validTiles);

                    // Spawn resource
                    int amount = GetRandomResourceAmount(spawnInfo);

                    for (int i = 0; i < amount; i++) {
                        ResourceSite resourceSite = new ResourceSite(resource);

                        bool success = resourceSpawner.PlaceResourceSite(resourceSite);

                        if (!success) {
                            continue;
                        }

                        // Register site with region
                        Region resourceSiteRegion = ManagerBehaviour<RegionManager>.instance.GetRegionByTile(resourceSite.center);
                        // The owning region is looked up from the site's center tile rather than
                        // taken from the loop's region.
                        resourceSiteRegion.AddResourceSite(resourceSite);

                        // Mark nearby tiles as invalid
                        Tile.GetCoordinates(resourceSite.center, out int x, out int y);

                        // Removes every tile in a square around the new site from validTiles; with
                        // 50 the square is 101 by 101 tiles, and Tile.IsValid drops coordinates
                        // off the map before GetIndex runs.
                        for (int tx = -1 * minDistanceBetweenWaterResources;
                            tx <= minDistanceBetweenWaterResources; tx++) {
                            for (int ty = -1 * minDistanceBetweenWaterResources;
                                ty <= minDistanceBetweenWaterResources; ty++) {
                                int cx = x + tx;
                                int cy = y + ty;
                                if (!Tile.IsValid(cx, cy)) {
                                    continue;
                                }

                                int ct = Tile.GetIndex(cx, cy);

                                validTiles.Remove(ct);
                            }
                        }
                    }
                }
            }
            
            UnityEngine.Debug.Log($"Water resource placement completed in {stopwatch.Elapsed.TotalSeconds:0.000} seconds.");
        }
    }
}
