/*
 * Starts build mode for the configured HQ prefab and, through the completion callback, records the
 * finished building as the local player's HQ. menuEntryActive reports whether build mode is
 * running with that same prefab.
 */
using UnityEngine;

namespace BelnoTor
{
    public class HQConstructionBarUIViewModel : MonoBehaviour
    {
        [SerializeField]
        [GameDataObjectProperty(typeof(Building))]
        private Building _hqPrefab;

        public bool menuEntryActive
        {
            get { return BuildBuildingMode.instance.enabled && BuildBuildingMode.instance.currentPrefab == _hqPrefab; }
        }

        public void StartBuildMode()
        {
            BuildBuildingMode.instance.PrepareAndStart(_hqPrefab, null, OnHqBuilt, null);
        }

        private void OnHqBuilt(Building building)
        {
            Player.localPlayer.hq = building;
        }
    }
}
