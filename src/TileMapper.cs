/*
 * Assigns every tile to a region once centers are placed. Land tiles go to the nearest region in
 * their own group, measured from a Perlin-shifted position so that borders wander instead of
 * running straight. Water blobs follow and rely on land being mapped first. Small or enclosed
 * blobs go whole to one region, while large blobs touching the world edge are split tile by tile
 * between nearby regions. A last pass finds regions broken into pieces and hands every piece but
 * the largest to the neighbour that borders it most.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    public class TileMapper
    {
        #region Public interface

        public TileMapper(float borderNoiseAmplitude, float borderNoiseFrequency)
        {
            this.borderNoiseAmplitude = borderNoiseAmplitude;
            this.borderNoiseFrequency = borderNoiseFrequency;
        }

        public float borderNoiseAmplitude { get; }
        public float borderNoiseFrequency { get; }

        public void DoMapTiles(IEnumerable<RegionGroup> regionGroups, BlobLabeler<BlobType> blobs)
        {
            // Each group is mapped on its own and writes only to its own regions.
            Parallel.ForEach(regionGroups, MapLandTiles);

            foreach (TileBlob<BlobType> blob in blobs.GetBlobs(BlobType.Water))
            {
                // A blob is treated as a lake when it does not touch the world boundary or has
                // fewer than LAKE_THRESHOLD tiles; only large edge-touching blobs are split as
                // rivers.
                if (!blob.touchesWorldBoundaries || blob.tiles.Count < LAKE_THRESHOLD)
                {
                    // Lakes
                    MapLakeTiles(blob, regionGroups);
                }
                else
                {
                    // River
                    MapRiverTiles(blob, regionGroups);
                }
            }

            // Runs last so it sees land and water assignments together.
            MergeIsolatedBlobs(regionGroups);
        }

        #endregion

        #region Internal implementation

        const int LAKE_THRESHOLD = 3000;

        private void MapLandTiles(RegionGroup group)
        {
            foreach (int tile in group.tiles)
            {
                Int2 tileCoordsPerlin = GetCoordsPerlin(tile);

                WGRegionData closestRegion = group.FindClosestRegion(tileCoordsPerlin);

                closestRegion.AddLandTile(tile);
            }
        }

        private void MapLakeTiles(TileBlob<BlobType> blob, IEnumerable<RegionGroup> regionGroups)
        {
            // The lake is shared out only among regions of the first group that owns one of its
            // land contour tiles.
            RegionGroup enclosingGroup = FindEnclosingGroup(blob, regionGroups);

            Dictionary<WGRegionData, int> regionTileCounts = new Dictionary<WGRegionData, int>();
            int maxTileCount = int.MinValue;
            WGRegionData regionWithMaxTileCount = null;

            foreach (int tile in blob.tiles)
            {
                Int2 tileCoordsPerlin = GetCoordsPerlin(tile);
                WGRegionData closestRegion = enclosingGroup.FindClosestRegion(tileCoordsPerlin);

                if (!regionTileCounts.TryGetValue(closestRegion, out int tileCount))
                {
                    tileCount = 0;
                }

                // Each tile votes for its nearest region, and the lake goes whole to the region
                // that first reached the top count. For votes A, B, A, B, A reaches 2 first and
                // B's later 2 does not replace it.
                regionTileCounts[closestRegion] = ++tileCount;

                if (tileCount > maxTileCount)
                {
                    maxTileCount = tileCount;
                    regionWithMaxTileCount = closestRegion;
                }
            }

            foreach (int tile in blob.tiles)
            {
                regionWithMaxTileCount.AddWaterTile(tile);
            }
        }

        private void MapRiverTiles(TileBlob<BlobType> blob, IEnumerable<RegionGroup> regionGroups)
        {
            foreach (int tile in blob.tiles)
            {
                Int2 tileCoordsPerlin = GetCoordsPerlin(tile);

                // Only the nearest region of each group is a candidate, and the two nearest
                // overall are ranked by land tile count plus World.Size / 2 times distance. With
                // World.Size 512 the factor is 256: a region 10 tiles away with 5000 land tiles
                // scores 7560, one 12 away with 2000 scores 5072, so the second one takes the
                // tile.
                WGRegionData closestRegion = regionGroups

                    // 1. Select the closest region from each region group

                    .Select(group => group.FindClosestRegion(tileCoordsPerlin))

                    // 2. Order by distance

                    .OrderBy(region => DistanceMetrics.Euclidean(region.center, tileCoordsPerlin))

                    // 3. Take the 2 closest regions

                    .Take(2)

                    // 4. Select the one with the fewest land tiles

                    // Take distance into account to prevent isolated spots

                    .OrderBy(region => region.landTileCount + World.Size / 2 * DistanceMetrics.Euclidean(region.center, tileCoordsPerlin))

                    // 5. Take the first one

                    .First();

                // Adding water does not change landTileCount, so every river tile is ranked on the
                // land counts from the land pass.
                closestRegion.AddWaterTile(tile);
            }
        }

        private Int2 GetCoordsPerlin(int tile)
        {
            Int2 original = Tile.GetCoordinates(tile);

            // Noise is rescaled from 0..1 to -1..1. The x shift follows the y coordinate and the y
            // shift follows x, so all tiles on one row move sideways by the same amount.
            float yNoise = 2f * Mathf.PerlinNoise(0f, original.y * borderNoiseFrequency) - 1f;
            float xNoise = 2f * Mathf.PerlinNoise(original.x * borderNoiseFrequency, 0f) - 1f;

            // The cast truncates toward zero, so with amplitude 10 a rescaled noise of 0.55 shifts
            // by 5 tiles. Shifted points can lie outside the world; they are only used to measure
            // distances.
            int newX = original.x + (int)(yNoise * borderNoiseAmplitude);
            int newY = original.y + (int)(xNoise * borderNoiseAmplitude);

            return new Int2(newX, newY);
        }

        private RegionGroup FindEnclosingGroup(TileBlob<BlobType> blob, IEnumerable<RegionGroup> regionGroups)
        {
            RegionGroup enclosingGroup = null;

            // Indexes the contour directly, so the blob must have land contour tiles or the
            // dictionary throws; if none of them lies in a group the result is null.
            IEnumerable<int> tilesInContour = blob.contour[BlobType.Land];
            foreach (int contourTile in tilesInContour)
            {
                if ((enclosingGroup = GetGroupByTile(contourTile, regionGroups)) != null)
                {
                    break;
                }
            }

            return enclosingGroup;
        }

        private RegionGroup GetGroupByTile(int tile, IEnumerable<RegionGroup> regionGroups)
        {
            return regionGroups.FirstOrDefault(group => group.tiles.Contains(tile));
        }

        private static void MergeIsolatedBlobs(IEnumerable<RegionGroup> regionGroups)
        {
            // Builds a tile-to-region lookup sized for the whole world; a tile listed by two
            // regions keeps the last one written.
            IDictionary<int, WGRegionData> regionsByTile = new Dictionary<int, WGRegionData>(World.SizeIndex);

            foreach (RegionGroup group in regionGroups)
            {
                foreach (WGRegionData region in group.regions)
                {
                    foreach (var tile in region.tiles)
                    {
                        regionsByTile[tile] = region;
                    }
                }
            }

            BlobLabeler<WGRegionData> regionBlobber = new BlobLabeler<WGRegionData>();
            regionBlobber.DoLabel(
                tile =>
                {
                    // Tiles with no region are logged and labelled null.
                    if (!regionsByTile.TryGetValue(tile, out WGRegionData region))
                    {
                        Debug.LogError(string.Format("Found tile {0} with no region assigned.", tile));
                        return null;
                    }
                    return region;
                },
                (r1, r2) => r1 == r2);

            foreach (RegionGroup group in regionGroups)
            {
                foreach (WGRegionData region in group.regions)
                {
                    // A region forming exactly one connected blob is left as is.
                    if (regionBlobber.GetBlobCount(region) == 1)
                    {
                        // The region is whole, so we're ok
                        continue;
                    }

                    // There are 2 or more blobs for this region, fix it

                    IEnumerable<TileBlob<WGRegionData>> blobsToUnassign = regionBlobber.GetBlobs(region)
                        .OrderByDescending(blob => blob.tiles.Count)
                        .Skip(1); // Do not unassign the biggest blob

                    // Sorting by size, largest first, and skipping one keeps the largest piece; on
                    // a size tie the earlier blob stays.
                    foreach (TileBlob<WGRegionData> blobToUnassign in blobsToUnassign)
                    {
                        // Remove from this region

                        foreach (var tile in blobToUnassign.tiles)
                        {
                            // Only the tiles set changes here; landTiles and waterTiles keep their
                            // entries.
                            region.RemoveTile(tile);
                        }

                        // Find best region to move to

                        int maxContourSize = int.MinValue;
                        WGRegionData bestRegion = null;

                        // The new owner is the contour label with the most contour tiles around
                        // the piece; on a tie the first one seen keeps it.
                        foreach (KeyValuePair<WGRegionData, ICollection<int>> contourInfo in blobToUnassign.contour)
                        {
                            WGRegionData contourRegion = contourInfo.Key;
                            ICollection<int> contourSet = contourInfo.Value;

                            if (contourSet.Count > maxContourSize)
                            {
                                maxContourSize = contourSet.Count;
                                bestRegion = contourRegion;
                            }
                        }

                        // Add all tiles to best region
                        foreach (var unassignedTile in blobToUnassign.tiles)
                        {
                            bestRegion.AddTile(unassignedTile);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
