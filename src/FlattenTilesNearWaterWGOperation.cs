/*
 * Flattens land near water down to ground level. Tiles whose edge height is below ground seed a
 * distance field with the radius value. Each pass, every remaining tile takes its best neighbour
 * value from the previous pass minus the step length. Once a tile's value is positive it leaves
 * the work set, and after all passes every tile with a positive value that is at or above ground
 * is set to ground.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Flatten Tiles Near Water")]
    public class FlattenTilesNearWaterWGOperation : WGOperation
    {
        public int radius = 4;

        Boo.Lang.List<Int2> offsets;

        public override void Initialize(World world)
        {
            base.Initialize(world);

            offsets = new Boo.Lang.List<Int2>();

            // This collects integer offsets in the square [-radius, radius) whose length is at
            // most radius. With radius 4, x and y run from -4 to 3.
            for (var x = -radius; x < radius; x++)
            {
                for (var y = -radius; y < radius; y++)
                {
                    if (new Vector2(x, y).magnitude <= radius)
                    {
                        offsets.Add(new Int2(x, y));
                    }
                }
            }
        }

        public override WGResult Execute(WGBlackboard blackboard)
        {
            var flatten = new float[World.SizeIndex];
            var leftTiles = new HashSet<int>();

            for (var i = 0; i < World.SizeIndex; i++)
            {
                if (World.Height.GetEdgeHeight(TileEdge.GetIndex(Tile.GetCoordinates(i))) < WorldHeight.GROUND_LEVEL)
                {
                    // Water tiles start at the full radius. They are never lowered in the final
                    // pass, because their height is below ground.
                    flatten[i] = radius;
                }
                else
                {
                    leftTiles.Add(i);
                }
            }

            for (var i = 0; i < radius; i++)
            {
                var currentTile = ListPool<int>.Get();

                currentTile.AddRange(leftTiles);
                // A copy is taken so the previous pass's values can be read while this pass writes
                // into flatten.
                var previous = (float[]) flatten.Clone();

                // Neighbours are read from the values of the previous pass, so the result does not
                // depend on scheduling.
                Parallel.For(currentTile.Count, WORLD_PARALLEL_BATCH_SIZE, j =>
                {
                    var index = currentTile[j];
                    var coordinates = Tile.GetCoordinates(index);

                    var t = 0f;

                    foreach (var offset in Tile.dir8I)
                    {
                        var tile = coordinates + offset;
                        var tileIndex = Tile.GetIndex(tile);

                        if (Tile.IsValid(tile))
                        {
                            // An orthogonal step costs 1 and a diagonal step about 1.414. For
                            // example, next to a seed of 4, a side neighbour gets 3 and a corner
                            // neighbour about 2.59.
                            t = Mathf.Max(previous[tileIndex] - new Vector2(offset.x, offset.y).magnitude, t);
                        }
                    }

                    flatten[index] = t;

                    if (t > 0f)
                    {
                        // Threads remove finished tiles from the shared set, so the removal is
                        // locked. The current pass works on its own snapshot list.
                        lock (leftTiles)
                        {
                            leftTiles.Remove(index);
                        }
                    }
                });

                ListPool<int>.Return(currentTile);
            }

            for (var i = 0; i < flatten.Length; i++)
            {
                var edgeIndex = TileEdge.GetIndex(Tile.GetCoordinates(i));
                var h = World.Height.GetEdgeHeight(edgeIndex);

                if (flatten[i] > 0f && h >= WorldHeight.GROUND_LEVEL)
                {
                    World.Height.SetEdgeHeight(edgeIndex, WorldHeight.GROUND_LEVEL);
                }
            }

            return WGResult.Success();
        }
    }
}
