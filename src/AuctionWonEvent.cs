namespace BelnoTor
{
	/// <summary>
	/// Dispatched when an auction ends with a winner.
	/// </summary>
	public struct AuctionWonEvent
	{
		public IActor actor;
		public Auction auction;
	}
}
