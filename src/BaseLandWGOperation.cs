/*
 * Builds the base height map by layering simplex noise for lakes, mountains and hills over a flat
 * ground level, and sets every tile to grass. Execute(blackboard) does nothing when a heightmap
 * was imported; otherwise it calls Execute(random) with the world's deterministic random and
 * writes each returned byte into the world. Execute(random) draws one seed, wraps the three
 * inspector parameter sets in TerrainFeature objects, and fills each column in parallel. For each
 * tile, the first feature that yields a non-zero offset sets the height.
 */
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Base Land")]
    public class BaseLandWGOperation : WGOperation
    {
        [System.Serializable]
        public class FeatureParameters : NoiseParameters
        {
            /// <summary>
            /// Noise samples below this value leave the feature flat.
            /// </summary>
            [Range(0, 1)]
            public float threshold;
            /// <summary>
            /// Heights are snapped to multiples of this step, so 1 leaves integer heights
            /// unchanged.
            /// </summary>
            [Range(1, 3)]
            public float terrace = 1f;
        }

        [System.Serializable]
        public class TerrainFeature
        {
            public FeatureParameters featureParameters { get; }
            public GetHeightDelegate getHeight { get; }
            public float normalizeCoefficient;

            public delegate int GetHeightDelegate(int x, int y, TerrainFeature feature);

            public TerrainFeature(FeatureParameters featureParameters, GetHeightDelegate getHeight)
            {
                this.featureParameters = featureParameters;
                this.getHeight = getHeight;
                // Rescales the span above the threshold. For example, threshold 0.6 gives 2.5, so
                // noise 0.8 becomes 0.2 × 2.5 = 0.5 of the amplitude.
                this.normalizeCoefficient = 1f / (1f - this.featureParameters.threshold);
            }

            public float GetNoise(int x, int y)
            {
                return _simplex.Get(x, y, featureParameters.frequency, featureParameters.octaves, featureParameters.lacunarity, featureParameters.persistence);
            }
        }

        /// <summary>
        /// The random seed is drawn from [-1048576, 1048576) and added to x, which shifts where the
        /// shared simplex field is sampled.
        /// </summary>
        const int SIMPLEX_MAX_SEED = 1048576;

        static readonly SimplexHeightMap _simplex = new SimplexHeightMap();

        [UnityEngine.Serialization.FormerlySerializedAs("hills")]
        public FeatureParameters hillsFeature;
        [UnityEngine.Serialization.FormerlySerializedAs("mountains")]
        public FeatureParameters mountainsFeature;
        [UnityEngine.Serialization.FormerlySerializedAs("lakes")]
        public FeatureParameters lakesFeature;

        TerrainFeature[] _features;

        public override WGResult Execute(WGBlackboard blackboard)
        {
            if (ImportHeightmapWGOperation.HeightmapImported(blackboard))
            {
                return WGResult.Success();
            }

            var heightMap = Execute(world.deterministicRandom);

            for (var i = 0; i < heightMap.Length; i++)
            {
                World.Height.SetHeightTile(i, heightMap[i]);
                World.Biomes.biomes[i] = Biome.GRASS;
            }

            return WGResult.Success();
        }

        public byte[] Execute(System.Random random)
        {
            var heightData = new byte[World.SizeIndex];
            // This is the only draw from random, so the same random state always gives the same
            // map.
            var simplexSeed = random.Next(-SIMPLEX_MAX_SEED, SIMPLEX_MAX_SEED);

            // Lakes use this form. It returns the same scaled offset as getHeight but negated and
            // floored, so lake tiles sit below ground level.
            TerrainFeature.GetHeightDelegate getHeightReverse = (x, y, f) =>
            {
                var noise = f.GetNoise(simplexSeed + x, y);
                if (noise < f.featureParameters.threshold)
                {
                    return 0;
                }

                var noiseNormalized = noise - f.featureParameters.threshold;
                noiseNormalized *= f.featureParameters.amplitude * f.normalizeCoefficient;

                return Mathf.FloorToInt(-1f * noiseNormalized);
            };

            TerrainFeature.GetHeightDelegate getHeight = (x, y, f) =>
            {
                var noise = f.GetNoise(simplexSeed + x, y);
                if (noise < f.featureParameters.threshold)
                {
                    return 0;
                }

                // The offset is scaled the same way as for lakes. For example, threshold 0.6,
                // amplitude 10 and noise 0.8 give floor(0.2 × 10 × 2.5) = 5.
                return Mathf.FloorToInt(Mathf.Max((noise - f.featureParameters.threshold) * (f.featureParameters.amplitude * f.normalizeCoefficient), 0));
            };

            // The array order is the priority order: a lake offset wins over mountains, and
            // mountains win over hills.
            _features = new[]
            {
                new TerrainFeature(lakesFeature, getHeightReverse),
                new TerrainFeature(mountainsFeature, getHeight),
                new TerrainFeature(hillsFeature, getHeight)
            };

            // Each x column is handled by one task, and every tile index is written only by the
            // task for its own column.
            Parallel.For(World.Size, x =>
            {
                for (var y = 0; y < World.Size; y++)
                {
                    var tileIndex = Tile.GetIndex(x, y);
                    heightData[tileIndex] = WorldHeight.GROUND_LEVEL;

                    foreach (var feature in _features)
                    {
                        var h = feature.getHeight(x, y, feature);
                        h = Mathf.RoundToInt(Mathf.Pow(h, feature.featureParameters.exponent));
                        // This rounds to the nearest terrace step. For example, h = 5 with terrace
                        // 3 gives round(1.67) = 2, then 2 × 3 = 6.
                        h = Mathf.RoundToInt(Mathf.RoundToInt(h / feature.featureParameters.terrace) * feature.featureParameters.terrace);

                        if (h != 0)
                        {
                            heightData[tileIndex] = (byte) (WorldHeight.GROUND_LEVEL + h);
                            // The first non-zero feature decides the tile; the loop stops so later
                            // features cannot overwrite it.
                            break;
                        }
                    }
                }
            });

            return heightData;
        }
    }
}
