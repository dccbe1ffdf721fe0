/*
 * Completes while the local player owns at least amount buildings whose prefab name equals the
 * chosen building's name. It resets _isCompleted on every check, so losing buildings can undo
 * completion, and a null building counts as done. With amount above 1 it shows progress: two
 * matches for an amount of 3 gives 2/3. Counting stops at the match that reaches amount.
 */
using BelnoTor;
using UnityEngine;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Build building")]
    public class CampaignObjectiveBuildBuilding : CampaignObjective
    {
        [GameDataObjectProperty(typeof(Building))]
        public Building building;
        
        [Range(1, 100)]
        public int amount = 1;

        public override void CheckCompleted(CampaignStatistics statistics)
        {
            _isCompleted = false;

            if (building == null)
            {
                _isCompleted = true;
                return;
            }
            
            if (Player.localPlayer == null)
                return;
            
            int buildingsAmount = 0;
            foreach (Building playerBuilding in Player.localPlayer.buildings)
            {
                if (playerBuilding.prefab.name == building.name)
                {
                    buildingsAmount++;

                    if (buildingsAmount >= amount)
                    {
                        if (amount > 1)
                            progressString = $"{buildingsAmount}/{amount}";
                        
                        _isCompleted = true;

                        return;
                    }
                }
            }

            if (amount > 1)
                progressString = $"{buildingsAmount}/{amount}";
        }
    }
}
