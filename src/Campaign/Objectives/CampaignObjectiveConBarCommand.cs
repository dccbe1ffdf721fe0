/*
 * Completes, and stays complete, once the statistics record any construction bar command whose
 * behaviour equals commandBehaviour.
 */
using BelnoTor;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Execute conBar command")]
    public class CampaignObjectiveConBarCommand : CampaignObjective
    {
        public ConstructionBarCommandBehaviour commandBehaviour;
        
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted)
                return;

            if (statistics.executedConBarCommands.Contains(commandBehaviour))
                _isCompleted = true;
        }
    }
}
