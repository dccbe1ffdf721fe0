/*
 * Adds up whichever of the road and rail moved-product counters are enabled and completes,
 * latching, once the sum reaches amount. With both flags off the sum stays 0, and the default
 * amount of 0 completes on the first check.
 */
namespace Campaign.Objectives
{
    [CampaignObjectiveName("Move Products")]
    public class CampaignObjectiveMoveProducts : CampaignObjective
    {
        public bool byRoads = true;
        public bool byRail = true;
        public int amount;
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted)
                return;
            
            int moveProductCount = 0;

            if (byRoads)
                moveProductCount += statistics.productsMovedByRoad;
            if (byRail)
                moveProductCount += statistics.productsMovedByRail;

            progressString = $"{moveProductCount}/{amount}";
            if (moveProductCount >= amount)
                _isCompleted = true;
        }
    }
}
