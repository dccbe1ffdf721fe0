/*
 * Completes, and stays complete, once the local player's profit from the earliest game date
 * through today reaches totalProfit. Until then, each check refreshes a progress string with both
 * values formatted as currency.
 */
using BelnoTor;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Made profit")]
    public class CampaignObjectiveMadeProfit : CampaignObjective
    {
        public double totalProfit;

        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted || Player.localPlayer == null) return;
            
            double profitMade = Player.localPlayer.money.GetProfit(GameDate.MIN_DATE, TimeManager.instance.today);
            progressString = $"{Currency.ToString(profitMade)}/{Currency.ToString(this.totalProfit)}";
            
            if (profitMade >= totalProfit)
                _isCompleted = true;
        }
    }
}
