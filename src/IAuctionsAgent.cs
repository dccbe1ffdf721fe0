namespace BelnoTor
{
	/// <summary>
	/// An actor's part in the running auction.
	/// </summary>
	public interface IAuctionsAgent
	{
		Auction currentAuction { get; }

		float lastBidAmount { get; }

		Bid lastBid { get; }

		bool hasBid { get; }

		bool CanBid();

		void MakeBid();
	}
}
