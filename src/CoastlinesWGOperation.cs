/*
 * Cuts a sloped coastline into a randomly chosen number of map edges, lowering terrain and marking
 * shore biome tiles. Execute picks the last parameter set whose minWorldSize is at least the world
 * size. It then removes sides at random from the four directions and carves each one. The chosen
 * sides are stored on the blackboard so later operations, such as road connections to borders, can
 * skip them. The work is skipped when a heightmap was imported.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Coastlines")]
    public class CoastlinesWGOperation : WGOperation
    {
        /// <summary>
        /// This is the blackboard key under which the List&lt;Direction&gt; of coasted sides is
        /// stored.
        /// </summary>
        public const string COASTLINES_BLACKBOARD_ID = "COASTLINES_BLACKBOARD_ID";

        public enum CoastAmount
        {
            /// <summary>
            /// The numeric value is how many distinct sides receive a coast; at most all four.
            /// </summary>
            None = 0,
            One = 1,
            Two = 2,
            Three = 3,
        }

        [System.Serializable]
        public class CoastlineParameters
        {
            public int minWorldSize;
            public NoiseParameters noiseParameters;

            /// <summary>
            /// This is the extra number of tiles walked inland past each coast depth. It widens the
            /// shore band.
            /// </summary>
            public int shoreLength = 2;
            public int minSegmentIterations = 5;
            /// <summary>
            /// This is the base inland depth of the coast; noise is added to it per border tile.
            /// </summary>
            public int coastLength = 10;
        }

        public CoastAmount coastAmount;
        public CoastlineParameters[] coastlines;

        public float coastRoughness = 1f;

        SimplexHeightMap noise = new SimplexHeightMap();
        CoastlineParameters _coastline;

        public override WGResult Execute(WGBlackboard blackboard)
        {
            if (ImportHeightmapWGOperation.HeightmapImported(blackboard))
            {
                return WGResult.Success();
            }

            // There is no break here, so when several entries qualify the last one in the array
            // wins.
            foreach (var coastline in coastlines)
            {
                if (coastline.minWorldSize >= World.Size)
                {
                    _coastline = coastline;
                }
            }

            var borders = new List<Direction>(new[] {Direction.South, Direction.East, Direction.North, Direction.West});
            var coastlineBorders = new List<Direction>();

            for (var i = 0; i < (int) coastAmount; i++)
            {
                // Removing the side from the list keeps each side from being chosen twice.
                var direction = Utils.RandomItemAndRemove(borders);

                coastlineBorders.Add(direction);
                GenerateCoastline(direction);
            }

            blackboard[COASTLINES_BLACKBOARD_ID] = new List<Direction>(coastlineBorders);

            return WGResult.Success();
        }

        public int[] GenerateCoastlineNoise(int length, NoiseParameters parameters)
        {
            var noiseMap = new int[length];
            for (var i = 0; i < length; i++)
            {
                // Shifting by 0.5 and doubling centres the sample around zero, so the coast can be
                // pushed in either direction from coastLength.
                var noiseValue = (noise.Get(i, 0, parameters.frequency, parameters.octaves, parameters.lacunarity, parameters.persistence) - 0.5f) * 2;

                noiseMap[i] = _coastline.coastLength + Mathf.RoundToInt(Mathf.Pow(noiseValue * parameters.amplitude * coastRoughness, parameters.exponent));
            }

            return noiseMap;
        }

        void GenerateCoastline(Direction coastlineDirection)
        {
            // This holds one tile index per position along the chosen edge, in increasing x or y.
            var tiles = new int[World.Size];
            var noiseOffset = 0;

            switch (coastlineDirection)
            {
                case Direction.South:
                    for (var i = 0; i < tiles.Length; i++)
                    {
                        tiles[i] = Tile.GetIndex(i, 0);
                    }
                    break;
                case Direction.East:
                    for (var i = 0; i < tiles.Length; i++)
                    {
                        tiles[i] = Tile.GetIndex(World.Size - 1, i);
                    }

                    noiseOffset = -1;
                    break;
                case Direction.North:
                    for (var i = 0; i < tiles.Length; i++)
                    {
                        tiles[i] = Tile.GetIndex(i, World.Size - 1);
                    }

                    noiseOffset = -1 * World.Size;
                    break;
                case Direction.West:
                    for (var i = 0; i < tiles.Length; i++)
                    {
                        tiles[i] = Tile.GetIndex(0, i);
                    }

                    break;
            }

            var noiseMap = GenerateCoastlineNoise(tiles.Length, _coastline.noiseParameters);
            // The walk moves away from the edge, in the direction opposite to the coast side.
            var borderDirection = Tile.InvertDirection(coastlineDirection);

            for (var i = 0; i < tiles.Length; i++)
            {
                var tileCoordinate = Tile.GetCoordinates(tiles[i]);

                for (var j = 0; j < noiseMap[i] + _coastline.shoreLength; j++)
                {
                    if (Tile.IsValid(tileCoordinate))
                    {
                        var tileIndex = Tile.GetIndex(tileCoordinate);

                        World.Biomes.biomes[tileIndex + noiseOffset] = Biome.SHORE;

                        // Tiles j steps inland sit (depth − j) below ground, clamped to [0,
                        // ground], and never above their current height. For example, depth 10
                        // with shoreLength 2 gives ground−10 at j=0, ground−1 at j=9, and ground
                        // at j=10 and 11.
                        var h = (byte) Mathf.Min(Mathf.Clamp(WorldHeight.GROUND_LEVEL - (noiseMap[i] - j), 0, WorldHeight.GROUND_LEVEL), World.Height.GetHeightTile(tileIndex));

                        World.Height.SetHeightTile(tileIndex, h);
                    }

                    // The coordinate advances even for invalid tiles, so tiles outside the map are
                    // simply skipped.
                    tileCoordinate += Tile.dir4I[(int) borderDirection];
                }
            }
        }
    }
}
