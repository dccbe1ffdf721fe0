/*
 * Event pairing an offer with its state: NEW, ACCEPTED or REJECTED. Each of the three static
 * helpers builds one event and dispatches it through EventDispatcher, so listeners are told about
 * each step of an offer.
 */
namespace BelnoTor
{
	public struct RegionPurchaseOfferEvent
	{
		public RegionPurchaseOffer        offer;
		public RegionPurchaseOfferState state;

		public RegionPurchaseOfferEvent(RegionPurchaseOffer offer, RegionPurchaseOfferState state)
		{
			this.offer = offer;
			this.state = state;
		}

		public static void New(RegionPurchaseOffer offer)
		{
			EventDispatcher.instance.DispatchEvent(new RegionPurchaseOfferEvent(
				offer, RegionPurchaseOfferState.NEW));
		}

		public static void Accepted(RegionPurchaseOffer offer)
		{
			EventDispatcher.instance.DispatchEvent(new RegionPurchaseOfferEvent(
			offer, RegionPurchaseOfferState.ACCEPTED));
		}

		public static void Rejected(RegionPurchaseOffer offer)
		{
			EventDispatcher.instance.DispatchEvent(new RegionPurchaseOfferEvent(
			offer, RegionPurchaseOfferState.REJECTED));
		}
	}
}
