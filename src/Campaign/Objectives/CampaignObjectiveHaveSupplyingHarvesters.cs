/*
 * Looks at the local player's buildings that match ownerBuilding by prefab name and counts their
 * modules whose transport has a road path to that building's logistics. It completes when the
 * count reaches harvestersAmount. The result is recomputed on every check, so losing a road path
 * can undo completion, and a null ownerBuilding counts as done. Progress is always shown as
 * count/target.
 */
using BelnoTor;
using UnityEngine;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Have harvesters that supplying owner")]
    public class CampaignObjectiveHaveSupplyingHarvesters : CampaignObjective
    {
        [GameDataObjectProperty(typeof(Building))]
        public Building ownerBuilding;
        
        [Range(1, 4)]
        public int harvestersAmount = 1;
        
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            _isCompleted = false;

            if (ownerBuilding == null)
            {
                _isCompleted = true;
                return;
            }
            
            if (Player.localPlayer == null)
                return;
            
            // The count is not reset for each owner building, so modules of several matching
            // buildings add up; two buildings with one connected module each reach a target of 2
            // at the second building.
            int completedHarvestersAmount = 0;
            foreach (Building playerBuilding in Player.localPlayer.buildings)
            {
                if (playerBuilding.prefab.name == ownerBuilding.name)
                {
                    // A matching building that is not a module owner adds nothing, but the target
                    // check below still runs for it.
                    if (playerBuilding.isModuleOwner)
                    {
                        foreach (Module module in playerBuilding.moduleOwner.modules)
                        {
                            if (module.transport.HasPath(playerBuilding.logistics, ConnectivityNetworks.Road))
                                completedHarvestersAmount++;
                        }
                    }

                    if (completedHarvestersAmount >= harvestersAmount)
                    {
                        progressString = $"{completedHarvestersAmount}/{harvestersAmount}";
                        _isCompleted = true;
                        return;
                    }
                }
            }
            
            progressString = $"{completedHarvestersAmount}/{harvestersAmount}";
        }
    }
}
