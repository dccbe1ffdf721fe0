/*
 * Saved record of a pending region purchase: the region, the bidding actor, the price and the days
 * left. Accepting transfers the region to the bidder at the offered price through
 * RegionPurchaseAgent, while rejecting changes nothing.
 */
namespace BelnoTor
{
	[SavegameSpecialSerialized]
	public class RegionPurchaseOffer
	{
		[SavegameSerialized]
		public Region region;

		[SavegameSerialized]
		public IActor offeringActor;

		[SavegameSerialized]
		public int offeredAmount;

		[SavegameSerialized]
		public int remainingDays;

		public RegionPurchaseOffer()
		{
		}

		public RegionPurchaseOffer(Region region, IActor offeringActor, int offeredAmount, int lifetime)
		{
			this.region = region;
			this.offeringActor = offeringActor;
			this.offeredAmount = offeredAmount;

			remainingDays = lifetime;
		}

		public void Accept(IActor owner)
		{
			RegionPurchaseAgent.TransferRegionOwnership(region, offeringActor, offeredAmount);
		}

		public void Reject(IActor owner)
		{
		}
	}
}
