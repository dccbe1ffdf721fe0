using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Bids are sums of money: a bidder may bid what it can pay, and the winner pays the
	/// auctioneer.
	/// </summary>
	[System.Serializable]
	[SavegameGameDataObject]
	public class MoneyBidController : BidController
	{
		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory billCategory;

		/// <summary>
		/// The money the bid stands for.
		/// </summary>
		public virtual float CalculateAmount(IAuctionReward reward, Bid bid)
		{
			return bid.amount;
		}

		public override bool Verify(Bid bid, IAuctionReward reward)
		{
			return bid.bidder != null && bid.bidder.money.CanPayWithoutGoingNegative(CalculateAmount(reward, bid));
		}

		public override void Pay(Bid bid, IAuctionReward reward, IActor auctioner)
		{
			MoneyManager.instance.EasyMoneySend(bid.bidder.money, auctioner.money, CalculateAmount(reward, bid), billCategory);
		}

		public override string FormatBid(Bid bid, IAuctionReward reward)
		{
			return Currency.ToString(CalculateAmount(reward, bid));
		}
	}
}
