using System.Linq;
using UnityEngine;

namespace BelnoTor
{

    /// <summary>
    /// Calculates the bid based on the total cost of the buildings and any permits included in the auction.
    /// The bid text will be shown as a percentage of the auction value.
    /// 
    /// Assumes that AssetsAuctionReward is the only auction reward type.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(menuName = "Rise of Industry/Auctions/AssetsBidController")]
    [SavegameGameDataObject]
    public class AssetsBidController : MoneyBidController
    {

        /// <summary>
        /// Share of the buildings' base cost counted in the auction value; permits count in full.
        /// </summary>
        public float buildingCostPercentage = 0.5f;

        public override float CalculateAmount(IAuctionReward reward, Bid bid)
        {
            var assetReward = reward as AssetsAuctionReward;
            var buildingsCost = assetReward.buildings.Select((b) => b.baseCost).Sum() * buildingCostPercentage;
            var permitsCost = assetReward.regions.Select((r) => PermitManager.instance.GetPermitCost(r, assetReward.permitType)).Sum();
            var lastBidAmount = buildingsCost + permitsCost;
            // Bid amounts are percentages. Example: buildings 1000 at 0.5 plus permits 200 give
            // 700; a bid of 40 becomes 280.
            var calculatedBid = lastBidAmount * (bid.amount * 0.01f);
            return calculatedBid;
        }

        public override string FormatBid(Bid bid, IAuctionReward reward)
        {
            return string.Format("{0}% ({1})", bid.amount, Currency.ToString(CalculateAmount(reward, bid)));
        }

    }

}
