/*
 * Runs the regions step of world generation. It splits the map into land blobs, turns each blob
 * into a RegionGroup, picks a region count for the map size and has RegionGenerator place centers.
 * Groups left without a center are merged into the group whose region lies nearest. TileMapper
 * then assigns every land and water tile to a region. Each region gets its borders built and is
 * registered with RegionManager under the next settlement name, and the union of all border tiles
 * is published on the blackboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Regions")]
    public class RegionsWGOperation : WGOperation
    {
        #region Public interface

        public const string BORDER_TILES_BLACKBOARD_ID = "BORDER_TILES_BLACKBOARD_ID";

        public int minRegionCount = 3;
        public List<RegionCountInfo> regionCount;
        /// <summary>
        /// Defaults handed to RegionGenerator: candidates every 16 tiles, scored over a 16-tile
        /// radius, rejected if blocked ground lies within 5 tiles, and up to 100 bonus points for
        /// spacing between centers.
        /// </summary>
        public RegionGeneratorTileEvaluationParameters tileEvaluationParameters = new RegionGeneratorTileEvaluationParameters
        {
            samplingStep = 16,
            evaluationRadius = 16,
            clearAreaAroundCenterMinRadius = 5,
            clearAreaAroundCenterTileWeight = 0.01f,
            distanceBetweenRegionCentersMaxScore = 100,
        };

        public float borderNoiseAmplitude = 10f;
        public float borderNoiseFrequency = 0.02f;
        public float borderRendererThickness = 0.5f;

        public override WGResult Execute(WGBlackboard blackboard)
        {
            // 1. Detect land blobs

            BlobLabeler<BlobType> landBlobLabeler = new BlobLabeler<BlobType>();
            // The comparer joins neighbouring tiles into one blob only when their labels are
            // equal.
            landBlobLabeler.DoLabel(LabelTile, (label1, label2) => label1 == label2);

            // 2. Create once region inside each land blob

            IList<RegionGroup> regionGroups = new List<RegionGroup>();
            foreach (var blob in landBlobLabeler.GetBlobs(BlobType.Land))
            {
                regionGroups.Add(new RegionGroup(blob.tiles));
            }

            // 3. Generate the rest of regions

            int preferredRegionCount = 0;
            List<RegionCountInfo> sortedRegionCount = new List<RegionCountInfo>(regionCount);
            // Works on a copy sorted by mapSize, largest first, so the first entry not larger than
            // the world wins: with entries for 256 and 512 and a world of 384, the 256 entry is
            // used.
            sortedRegionCount.Sort((x, y) => y.mapSize.CompareTo(x.mapSize));

            foreach (RegionCountInfo rc in sortedRegionCount)
            {
                if (world.size >= rc.mapSize)
                {
                    preferredRegionCount = rc.count.RandomInRange(true);
                    break;
                }
            }

            // If no entry fits the map size the count stays 0; in every case it is raised to at
            // least minRegionCount.
            preferredRegionCount = Mathf.Max(preferredRegionCount, minRegionCount);

            RegionGenerator generator = new RegionGenerator(minRegionCount, preferredRegionCount, tileEvaluationParameters, generalLocalizations);
            WGResult regionGenResult = generator.GenerateRegions(regionGroups);

            if (!regionGenResult.successful)
            {
                // A failed generation is passed up unchanged, and nothing is mapped or created.
                return regionGenResult;
            }

            // 3.5 If there are land groups without regions, merge them into the group with the closest region

            MergeEmptyGroups(regionGroups);

            // 4. Map tiles to regions

            TileMapper mapper = new TileMapper(borderNoiseAmplitude, borderNoiseFrequency);
            mapper.DoMapTiles(regionGroups, landBlobLabeler);

            // 5. Create actual regions

            HashSet<int> borderTiles = new HashSet<int>();
            // The set is stored before it is filled; the loop below adds to that same set.
            blackboard[BORDER_TILES_BLACKBOARD_ID] = borderTiles;

            foreach (RegionGroup group in regionGroups)
            {
                foreach (WGRegionData region in group.regions)
                {
                    // Borders must be generated before borderTiles and borders are read below.
                    region.GenerateBorders(borderRendererThickness);

                    foreach (var tile in region.borderTiles)
                    {
                        borderTiles.Add(tile);
                    }

                    ManagerBehaviour<RegionManager>.instance.CreateRegion(settlementNames.Next(), Tile.GetIndex(region.center), region.tiles.ToList(), region.borders.ToList());
                }
            }

            return WGResult.Success();
        }

        [Serializable]
        public class RegionCountInfo
        {
            public int mapSize;
            public RangedInt count;
        }

        #endregion

        #region Private implementation

        public GeneralLocalizations generalLocalizations;
        private SettlementNameList settlementNames => ManagerBehaviour<GameParametersManager>.instance.world.settlementNames;

        private BlobType LabelTile(int tile)
        {
            if (!World.Water.IsWater(tile))
            {
                return BlobType.Land;
            }

            return BlobType.Water;
        }

        private void MergeEmptyGroups(IList<RegionGroup> groups)
        {
            // Walks backwards so RemoveAt does not shift groups not yet visited. The empty group
            // is removed before the search, so it cannot pick itself, and other empty groups have
            // no regions to match.
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                RegionGroup emptyGroup = groups[i];

                if (emptyGroup.regions.Count <= 0)
                {
                    groups.RemoveAt(i);

                    // Distance is measured from a single tile of the empty group, whichever one
                    // the tile set yields first.
                    Int2 evalCenter = Tile.GetCoordinates(emptyGroup.tiles.ElementAt(0));

                    float minEuclideanDist = float.PositiveInfinity;
                    RegionGroup closestGroup = null;

                    foreach (RegionGroup group in groups)
                    {
                        foreach (WGRegionData region in group.regions)
                        {
                            float euclideanDist = DistanceMetrics.Euclidean(evalCenter, region.center);

                            if (euclideanDist < minEuclideanDist)
                            {
                                minEuclideanDist = euclideanDist;
                                closestGroup = group;
                            }
                        }
                    }

                    foreach (var tile in emptyGroup.tiles)
                    {
                        // Generation succeeded, so at least one remaining group holds a region and
                        // closestGroup is set. Only tiles move; TileMapper later shares them among
                        // the receiving group's regions.
                        closestGroup.tiles.Add(tile);
                    }
                }
            } 
        }

        #endregion
    }
}
