using System;

namespace BelnoTor
{
	/// <summary>
	/// How an AI rival takes part in auctions: how long it hesitates and how far it goes.
	/// </summary>
	[Serializable]
	public class AiAuctionsEvaluator
	{
		/// <summary>
		/// The rival's limit for one auction, as a share of the local player's balance.
		/// </summary>
		public RangedFloat localPlayerBalanceRange = new RangedFloat(0.5f, 1.5f);

		/// <summary>
		/// Seconds the rival waits before it decides whether to bid.
		/// </summary>
		public RangedFloat hesitationTime = new RangedFloat(2f, 6f);

		public float GetHesitationTime()
		{
			return hesitationTime.RandomInRange();
		}

		/// <summary>
		/// Bids when the next bid is valid for the rival and its money stays within the rival's
		/// limit for this auction; for a delivery contract, only when the rival can make its product
		/// and at most what the contract pays above the market's price.
		/// </summary>
		public bool ShouldBid(Auction auction, Bid lastBid, AiPlayer aiPlayer)
		{
			Bid bid = auction.bidController.CreateBid(aiPlayer, auction.nextBid);
			if (!auction.bidController.Verify(bid, auction.reward))
			{
				return false;
			}

			MoneyBidController moneyBidController = auction.bidController as MoneyBidController;
			float amount = moneyBidController ? moneyBidController.CalculateAmount(auction.reward, bid) : bid.amount;
			DeliveryContract contract = (auction.reward as ContractAuctionReward)?.contract as DeliveryContract;
			if (contract != null && (!AddProductGoalAction.CanMake(aiPlayer, contract.product)
				|| amount > (contract.price - ManagerBehaviour<GlobalMarket>.instance.GetFinalPrice(contract.product, contract.issuer)) * contract.amount))
			{
				return false;
			}
			return amount <= aiPlayer.Get<AutoBiddingAuctionsAgent>().currentAuctionMoneyThreshold;
		}
	}
}
