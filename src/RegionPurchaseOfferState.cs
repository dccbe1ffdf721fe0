/*
 * Enumerates an offer's three states: new, accepted and rejected.
 */
namespace BelnoTor
{
	public enum RegionPurchaseOfferState
	{
		NEW,
		ACCEPTED,
		REJECTED
	}
}
