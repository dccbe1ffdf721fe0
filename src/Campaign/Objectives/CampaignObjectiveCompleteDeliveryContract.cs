/*
 * Completes once the campaign's delivery contract count reaches amount, showing count/amount
 * progress only when amount is above 1; after completion the progress text stops updating.
 */
namespace Campaign.Objectives
{
    [CampaignObjectiveName("Complete delivery contract")]
    public class CampaignObjectiveCompleteDeliveryContract : CampaignObjective
    {
        public int amount = 1;
        
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted)
                return;

            if (amount > 1)
                progressString = $"{statistics.deliveryContractsCompleted}/{amount}";
            
            // An amount of 0 or less completes on the first check, because the count starts at 0.
            if (statistics.deliveryContractsCompleted >= amount)
                _isCompleted = true;
        }
    }
}
