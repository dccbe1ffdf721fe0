/*
 * A generation settings asset for resource nodes, covering density, starting amounts per
 * difficulty, land or water spawning, the tile block reason and respawn ranges. ResourceNode reads
 * the block reason, the water flag and the starting amount.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/ResourceNodeGeneration")]
    public class ResourceNodeGeneration : ScriptableObject
    {
        public enum SpawnType
        {
            Land,
            Water
        }

        public int minDensity;
        public int maxDensity;
        public RangedInt[] initialAmountMap;
        public SpawnType spawnType;
        public RangedInt spawnRadius;
        public BlockReason blockReason;
        public bool respawnable;
        public RangedInt respawnRadius;
        public RangedInt respawnTime;

        public bool canSpawnOnLand => spawnType == SpawnType.Land;

        public bool canSpawnOnWater => spawnType == SpawnType.Water;
        
        public float spawnedAmountMultiplier = 1f;

        /// <summary>
        /// The difficulty index selects a range, e.g. index 1 draws from initialAmountMap[1]. An
        /// out-of-range index gives 0.
        /// </summary>
        public int GetInitialAmount(int difficulty)
        {
            if (difficulty < 0 || difficulty >= initialAmountMap.Length)
            {
                return 0;
            }

            return ManagerBehaviour<World>.instance.deterministicRandom.Next(initialAmountMap[difficulty].min, initialAmountMap[difficulty].max);
        }
    }
}
