/*
 * Supplies the WorldData asset assigned in the inspector as this provider's world data.
 */
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/World Data Providers/Hardcoded")]
    public class HardcodedWorldDataProviderWGOperation : WorldDataProviderWGOperation
    {
        public WorldData worldData;

        protected override WorldData GetWorldData()
        {
            return worldData;
        }
    }
}
