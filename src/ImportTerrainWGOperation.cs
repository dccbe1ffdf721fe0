/*
 * Copies the height, water and biome data from the blackboard's WorldData straight into the world,
 * replacing generated values.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Import Terrain")]
    public class ImportTerrainWGOperation : ImportWGOperation
    {
        public override WGResult Execute(WGBlackboard blackboard)
        {
            world.height.SetHeightData(worldData.height.ToArray());
            world.water.SetWaterData(worldData.water.ToArray());
            // Stored biome values are converted element by element to the Biome enum.
            world.biomes.biomes = worldData.biomes.Cast<Biome>().ToArray();

            return WGResult.Success();
        }
    }
}
