/*
 * Completes once the count of completed dynamic events reaches amount, with count/amount progress
 * shown only when amount is above 1; completion latches.
 */
namespace Campaign.Objectives
{
    [CampaignObjectiveName("Complete dynamic events")]
    public class CampaignObjectiveCompleteDynamicEvents : CampaignObjective
    {
        public int amount = 1;
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted)
                return;

            if (amount > 1)
                progressString = $"{statistics.dynamicEventsCompleted}/{amount}";
            
            if (statistics.dynamicEventsCompleted >= amount)
                _isCompleted = true;
        }
    }
}
