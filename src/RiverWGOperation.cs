/*
 * Carves rivers into the world height map, unless a heightmap was imported. It first builds a
 * per-tile cost map from fractal noise: the noise is normalized, shaped by the straightness
 * setting, optionally cut to 0 or 1, and set to full cost outside a central circle. An A*
 * pathfinder over eight-direction tile moves then charges that map for each tile entered, so the
 * map must exist before any path search. For each river, a source and a target are sampled on the
 * world border and rated against earlier endpoints and each other. The path between them is split
 * into segments, and every tile near those segments is lowered by a depth that falls off with its
 * noisy distance to the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Path = BelnoTor.Path;

namespace BelnoTor {
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/River")]
    public class RiverWGOperation : WGOperation {
        /// <summary>
        /// Straight-line approximation of a run of path tiles from p to q, covering path indices
        /// minIndex to maxIndex.
        /// </summary>
        private struct Segment {
            public Vector2 p;
            public Vector2 q;

            public int minIndex;
            public int maxIndex;

            /// <summary>
            /// Maps a position t in 0..1 along the segment back to a path index; for indices 16 to
            /// 32, t = 0.5 gives 24.
            /// </summary>
            public int GetIndex(float t) {
                return minIndex + Mathf.RoundToInt(t * (maxIndex - minIndex));
            }

            /// <summary>
            /// The 2D cross product of the segment direction and the vector from p to v; its sign
            /// tells which side of the segment v lies on, and it is zero on the line.
            /// </summary>
            public float GetSide(Vector2 v) {
                Vector2 d = q - p;
                return (v.y - p.y) * d.x - (v.x - p.x) * d.y;
            }
        }
        
        /// <summary>
        /// Number of path tiles each segment spans.
        /// </summary>
        private int riverSegmentLength = 16;

        /// <summary>
        /// Number of border candidates FindRiverTile tries before settling for the best rating.
        /// </summary>
        public int findRiverTilesPanic = 1000;

        [Range(0f, 1f)]
        public float minRiverLengthFactor = 0.75f;

        [Range(0f, 1f)]
        public float minRiverDistanceFactor = 0.75f;

        /// <summary>
        /// Octaves, amplitude, frequency, persistence, lacunarity and exponent of the noise cost
        /// map.
        /// </summary>
        public NoiseParameters pathfinderNoisyCost;
        
        /// <summary>
        /// When above 0, each tile's cost becomes 0 below this cutoff and 1 at or above it.
        /// </summary>
        [Range(0f, 1f)]
        public float pathfinderNoiseThreshold = 0.5f;
        
        /// <summary>
        /// Radius of the allowed circle as a fraction of half the world size; tiles outside it get
        /// full cost.
        /// </summary>
        [Range(0f, 1f)]
        public float pathfinderMaxDistanceFromCenter = 0.85f;
        
        public int maxCost = 1000;

        /// <summary>
        /// Noise costs are scaled by 1 - straightness^straightnessExponent, so higher values weaken
        /// the noise's pull on the path.
        /// </summary>
        [Range(0f, 1f)]
        public float straightness;
        public float straightnessExponent = 3f;
        
        /// <summary>
        /// Step of the bank noise per path index in DigRiver.
        /// </summary>
        public float widthNoiseFrequency = 0.25f;
        /// <summary>
        /// A tile is dug when its distance to the path, plus up to maxWidth - minWidth of noise, is
        /// below maxWidth, so the half-width varies roughly between minWidth and maxWidth.
        /// </summary>
        public int minWidth = 10;
        public int maxWidth = 20;
        public int maxDepth = 5;
        
        /// <summary>
        /// When not empty, the final cost map is written as a PNG to this path.
        /// </summary>
        public string debugNoiseTextureOutputPath;

        /// <summary>
        /// Endpoints of rivers dug so far, which RateTile uses to keep new endpoints away.
        /// </summary>
        private readonly List<int> _reservedTiles = new List<int>();

        private PathfinderInstance _pathfinder;
        private WorldJITPathfinderGraph _pathfinderGraph;
        /// <summary>
        /// Per-tile cost in row-major order, scaled by maxCost in PathCost.
        /// </summary>
        private float[] _cachedNoise;

        public override WGResult Execute(WGBlackboard blackboard) {
            if (ImportHeightmapWGOperation.HeightmapImported(blackboard)) {
                return WGResult.Success();
            }

            CachePathfinderNoise();

            InitializePathfinder();

            // With World.Size 512 and both factors at 0.75, endpoints keep 384 tiles from earlier
            // ones, and targets aim for 384 tiles from the source.
            int minRiverDistance = (int) (minRiverDistanceFactor * World.Size);

            int minRiverLength = (int) (minRiverLengthFactor * World.Size);

            // Each river reserves its endpoints after it is dug, so later rivers are rated against
            // earlier ones.
            for (int i = 0; i < GameParametersManager.instance.world.riverCount; i++) {
                GenerateRiver(minRiverDistance, minRiverLength);
            }

            return WGResult.Success();
        }

        private void CachePathfinderNoise() {
            // The modulo runs before the multiplication, giving an offset below 65535 * 256 that
            // shifts the Perlin sample coordinates for each world.
            int seed = world.deterministicRandom.Next() % 65535 * 256;
            _cachedNoise = new float[World.SizeIndex];
            // Each row writes only its own slice of the array, so rows run in parallel without
            // locks.
            Parallel.For(World.Size, y => {
                int i = y * World.Size;
                for (int x = 0; x < World.Size; x++) {
                    _cachedNoise[i++] = Bfm(seed + x, seed + y);
                }
            });

            // The min and max are found serially over all tiles to normalize the noise to 0..1.
            float minHeight = float.PositiveInfinity;
            float maxHeight = float.NegativeInfinity;
            for (int tile = 0; tile < World.SizeIndex; tile++) {
                minHeight = Mathf.Min(minHeight, _cachedNoise[tile]);
                maxHeight = Mathf.Max(maxHeight, _cachedNoise[tile]);
            }
            // With a min of 0.2 and a max of 1.0 the factor is 1.25, so a raw 0.6 becomes 0.5
            // before the exponent and straightness apply.
            float normalizationFactor = 1f / (maxHeight - minHeight);
            // With straightness 0.5 and exponent 3 the factor is 1 - 0.125 = 0.875.
            float straightnessFactor = 1f - Mathf.Pow(straightness, straightnessExponent);
            Parallel.For(World.Size, y => {
                int tile = y * World.Size;
                for (int x = 0; x < World.Size; x++) {
                    float cost = (_cachedNoise[tile] - minHeight) * normalizationFactor;
                    if (!Mathf.Approximately(pathfinderNoisyCost.exponent, 1f)) {
                        cost = Mathf.Pow(cost, pathfinderNoisyCost.exponent);
                    }

                    cost *= straightnessFactor;
                    _cachedNoise[tile] = cost;

                    tile++;
                }
            });

            // The cutoff is compared after straightness scaling; with a factor of 0.875, a
            // normalized 0.55 becomes 0.48 and falls below a 0.5 cutoff to cost 0.
            if (pathfinderNoiseThreshold > 0f) {
                Parallel.For(World.Size, y => {
                    int tile = y * World.Size;
                    for (int x = 0; x < World.Size; x++) {
                        _cachedNoise[tile] = (_cachedNoise[tile] < pathfinderNoiseThreshold) ? 0 : 1;
                        tile++;
                    }
                });
            }

            if (pathfinderMaxDistanceFromCenter > 0f) {
                int cx = World.Size / 2;
                int cy = cx;
                // With World.Size 512 and factor 0.85 the radius is 217.6 tiles around the center,
                // and every tile beyond it gets cost 1.
                float radius = 0.5f * World.Size * pathfinderMaxDistanceFromCenter;
                float radiusSqr = radius * radius;
                Parallel.For(World.Size, y => {
                    int tile = y * World.Size;
                    for (int x = 0; x < World.Size; x++) {
                        if (Tile.DistanceSq(x, y, cx, cy) > radiusSqr) {
                            _cachedNoise[tile] = 1f;
                        }
                        tile++;
                    }
                });
            }

            if (!string.IsNullOrEmpty(debugNoiseTextureOutputPath)) {
                SaveNoiseTexture();
            }
        }

        private void SaveNoiseTexture() {
            var texture = new Texture2D(World.Size, World.Size);
            int ti = 0;
            for (int x = 0; x < World.Size; x++) {
                for (int y = 0; y < World.Size; y++) {
                    // Stores the cost in the red channel, taking values in array order.
                    texture.SetPixel(x, y, new Color(_cachedNoise[ti++], 0f, 0f, 1f));
                }
            }

            File.WriteAllBytes(debugNoiseTextureOutputPath, texture.EncodeToPNG());

            // Frees the temporary texture once the PNG bytes are written.
            DestroyImmediate(texture);
        }

        // Brownian fractal motion function.
        private float Bfm(int x, int y) {
            float v = 0f;
            var a = pathfinderNoisyCost.amplitude;
            var f = pathfinderNoisyCost.frequency;
            for (int i = 0; i < pathfinderNoisyCost.octaves; i++) {
                v += a * 2f * Mathf.Abs(0.5f - Mathf.PerlinNoise(x * f, y * f));
                a *= pathfinderNoisyCost.persistence;
                f *= pathfinderNoisyCost.lacunarity;
            }

            return v;
        }

        private void InitializePathfinder() {
            // The graph steps between tiles along Tile.dir8I and prices each step with PathCost.
            _pathfinderGraph = new WorldJITPathfinderGraph(PathCost, null, Tile.dir8I);
            PathfinderArguments arguments = new PathfinderArguments {
                heuristics = new PathfinderHeuristics(Pathfinding.ManhattanHeuristic), 
                options = PathfinderOptions.NONE,
                panic = int.MaxValue
            };
            _pathfinder = new PathfinderInstance(Pathfinding.astar, _pathfinderGraph, arguments);
        }

        /// <summary>
        /// A step's cost depends only on the tile entered: a cost of 0.5 with maxCost 1000 gives
        /// 500, and after the cutoff each step costs either 0 or 1000.
        /// </summary>
        private int PathCost(int tileFrom, int tileTo) {
            return (int) (_cachedNoise[tileTo] * maxCost);
        }

        private void GenerateRiver(int minDistanceBetweenRivers, int minLength) {
            // The source is rated only on distance to reserved tiles; target candidates come from
            // borders other than the source's, and their rating also weighs distance to the
            // source.
            int source = FindRiverTile(tile => RateTile(tile, -1, minDistanceBetweenRivers, minLength),
                () => GetRiverTileCandidate());

            int target = FindRiverTile(tile => RateTile(tile, source, minDistanceBetweenRivers, minLength),
                () => GetRiverTileCandidate(Tile.GetBorderDir(source)));

            Path path = _pathfinder.FindPath(source, target);
            // When no path is found, nothing is dug and no endpoints are reserved.
            if (!path.wasFound) return;

            DigRiver(path.tiles);

            _reservedTiles.Add(source);
            _reservedTiles.Add(target);
        }

        private int FindRiverTile(Func<int, float> rateTile, Func<int> getTile) {
            float bestRating = float.NegativeInfinity;
            int bestTile = -1;
            int i = 0;
            // At least one candidate is tried, even when findRiverTilesPanic is 0 or less.
            do {
                int tile = getTile();
                float rating = rateTile(tile);
                // 1 is the highest rating RateTile gives, so the search stops early; otherwise the
                // best candidate wins, and because ratings are at least 0 the first candidate
                // always replaces -1.
                if (Mathf.Approximately(rating, 1f) || rating > 1f) return tile;
                if (rating > bestRating) {
                    bestRating = rating;
                    bestTile = tile;
                }
            } while (++i < findRiverTilesPanic);

            return bestTile;
        }

        private float RateTile(int tile, int riverSource, int distanceBetweenRivers, float minRiverLength) {
            if (!Tile.IsValid(tile)) {
                return 0f;
            }

            float rating = 1f;

            int squaredDistance = distanceBetweenRivers * distanceBetweenRivers;
            // Being within distanceBetweenRivers of any reserved endpoint halves the rating rather
            // than ruling the tile out.
            if (_reservedTiles.Any(x => Tile.DistanceSq(tile, x) < squaredDistance)) {
                rating = 0.5f;
            }

            if (riverSource >= 0) {
                // Lerp clamps its t, so a tile at the source loses 0.5, one at half of
                // minRiverLength loses 0.25, and one at or beyond minRiverLength loses nothing.
                rating -= Mathf.Lerp(0.5f, 0f, Tile.Distance(tile, riverSource) / minRiverLength);
            }

            // Only a tile away from reserved endpoints and at least minRiverLength from the source
            // reaches 1.
            return Mathf.Clamp01(rating);
        }

        /// <summary>
        /// The first four entries of Tile.directions serve as border sides; the reserved one is
        /// left out before a random side is picked.
        /// </summary>
        private int GetRiverTileCandidate(Direction? reservedBorder = null) {
            // The 1/16 is to create paths with a maximum deviation of 1/16 of the world size from the border.
            return Tile.GetRandomTileOnBorder(
                Tile.directions.Take(4)
                    .Where(x => !reservedBorder.HasValue || (x != reservedBorder)).ToList().RandomItem(true), true, World.Size / 16);
        }

        private void DigRiver(List<int> tiles) {
            List<Segment> segments = new List<Segment>();
            // There is one segment per 16 path tiles, with the last one ending at the final tile;
            // the segments are added in thread order and sorted into path order afterwards.
            Parallel.For(Mathf.CeilToInt(tiles.Count / (float) riverSegmentLength), i => {
                int minIndex = i * riverSegmentLength;
                // Consecutive segments share an end tile, and the last is clamped to the final
                // path index; a 40-tile path gives segments 0-16, 16-32 and 32-39.
                int maxIndex = Mathf.Min(minIndex + riverSegmentLength, tiles.Count - 1);
                int tileMin = tiles[minIndex];
                int tileMax = tiles[maxIndex];
                Tile.GetCoordinates(tileMin, out int minX, out int minY);
                Tile.GetCoordinates(tileMax, out int maxX, out int maxY);
                Vector2 p = new Vector2(minX, minY);
                Vector2 q = new Vector2(maxX, maxY);

                Segment segment = new Segment {
                    p = p,
                    q = q,
                    minIndex = minIndex,
                    maxIndex = maxIndex
                };

                lock (segments) {
                    segments.Add(segment);
                }
            });
            // DistanceToClosestSegment keeps the first segment on ties, so a fixed order makes
            // each tile's path index and side deterministic.
            segments.Sort((a, b) => a.minIndex.CompareTo(b.minIndex));

            int widthRange = maxWidth - minWidth;

            WorldHeight worldHeight = world.height;

            Parallel.For(World.Size, y => {
                int tile = y * World.Size;
                for (int x = 0; x < World.Size; x++) {
                    // Every world tile is tested against every segment.
                    float distance = DistanceToClosestSegment(tile, segments, out int closestIndex, out float side);

                    float noiseIn = closestIndex * widthNoiseFrequency;
                    // The two sides sample different noise axes, so each bank varies independently
                    // along the river.
                    float noiseOut = side > 0f ? Mathf.PerlinNoise(noiseIn, 0f) : Mathf.PerlinNoise(0f, noiseIn);
                    // Noise narrows the dug band: with widths 10 and 20, a noise of 0.5 means a
                    // tile is dug only when closer than 15.
                    distance += noiseOut * widthRange;

                    if (distance < maxWidth) {
                        int edge = TileEdge.GetIndex(Tile.GetCoordinates(tile));
                        byte targetHeight =
                            (byte) Mathf.RoundToInt(1f + (1f - distance / maxWidth) * maxDepth);
                        int targetHeightInvertedI = WorldHeight.GROUND_LEVEL - targetHeight;
                        // The lock serializes the read and write of worldHeight across rows; Min
                        // never raises an edge, so overlapping rivers keep the deeper cut.
                        lock (worldHeight) {
                            byte currentHeight = worldHeight.GetEdgeHeight(edge);
                            byte newHeight = (byte) Mathf.Min(targetHeightInvertedI, currentHeight);
                            worldHeight.SetEdgeHeight(edge, newHeight);
                        }
                    }

                    tile++;
                }
            });
        }

        /// <summary>
        /// Projects the tile onto each segment, with t clamped so the closest point stays between p
        /// and q, and returns the smallest distance with that segment's path index and side; with
        /// no segments it returns infinity and index -1.
        /// </summary>
        private float DistanceToClosestSegment(int i, List<Segment> segments, out int closestIndex, out float side) {
            closestIndex = -1;
            side = 0f;

            Tile.GetCoordinates(i, out int x, out int y);
            Vector2 p = new Vector2(x, y);

            float closestDistance = float.PositiveInfinity;

            foreach (Segment segment in segments) {
                Vector2 segmentP = segment.p;
                Vector2 segmentQ = segment.q;
                Vector2 ab = segmentQ - segmentP;
                float ab2 = Vector2.Dot(ab, ab);
                float ap = Vector2.Dot(p - segmentP, ab);

                // The normalized "distance" from a to your closest point.
                float t = Mathf.Clamp01(ap / ab2);

                // The projection of "point" onto "line_segment", called "closest".
                Vector2 closest = segmentP + t * ab;

                // Distance from "point" to "line_segment".
                Vector2 ac = p - closest;
                float distance = ac.magnitude;

                if (distance < closestDistance) {
                    closestDistance = distance;
                    // The path index and side are recorded only for the nearest segment found so
                    // far.
                    closestIndex = segment.GetIndex(t);
                    side = segment.GetSide(p);
                }
            }

            return closestDistance;
        }
    }
}
