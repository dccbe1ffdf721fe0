/*
 * Checks the local player's buildings against a list, matching by prefab name. With buildAll false
 * any one listed building completes it, and with buildAll true every listed building must exist.
 * The result is recomputed on each call, and a null list counts as done.
 */
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Build buildings list")]
    public class CampaignObjectiveBuildBuildingsList : CampaignObjective
    {
        [GameDataObjectProperty(typeof(Building))]
        public List<Building> buildings;
        
        [Tooltip("If false - need to build any building from the list, if true - all of them")]
        public bool buildAll;

        public override void CheckCompleted(CampaignStatistics statistics)
        {
            _isCompleted = false;

            if (buildings == null)
            {
                _isCompleted = true;
                return;
            }
            
            if (Player.localPlayer == null)
                return;

            foreach (Building unsafeBuilding in buildings)
            {
                bool oneBuildingCompleted = false;
                foreach (Building playerBuilding in Player.localPlayer.buildings)
                {
                    if (playerBuilding.prefab.name == unsafeBuilding.name)
                    {
                        oneBuildingCompleted = true;
                        break;
                    }
                }
                
                // In any-mode, the first listed building that is found ends the check as complete.
                if (oneBuildingCompleted && !buildAll)
                {
                    _isCompleted = true;
                    return;
                }
                
                // In all-mode, the first listed building that is missing ends the check as
                // incomplete.
                if (!oneBuildingCompleted && buildAll)
                {
                    return;
                }
            }
            
            // Reached only when no listed building matched in any-mode, or when all matched in
            // all-mode; an empty list therefore completes in all-mode and stays incomplete in
            // any-mode.
            if (buildAll)
            {
                _isCompleted = true;
                return;
            }
        }
    }
}
