/*
 * Completes once every technology in unlocks is either in the local player's research queue or
 * already unlocked, so an empty list completes on the first check that has a player. Completion
 * latches, so later queue changes never undo it. Nothing is checked while there is no local
 * player.
 */
using System.Collections.Generic;
using BelnoTor;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Begin research technologies")]
    public class CampaignObjectiveBeginResearchTechnologies : CampaignObjective
    {
        public List<TechTreeUnlock> unlocks = new List<TechTreeUnlock>();
        
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted || Player.localPlayer == null) return;
            
            ITechTreeAgent techTree = Player.localPlayer.techTree;
            
            foreach (var unlock in unlocks)
            {
                if (!techTree.research.queue.Contains(unlock) && !techTree.IsUnlocked(unlock))
                    return;
            }
            
            _isCompleted = true;
        }
    }
}
