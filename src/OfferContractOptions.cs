using System;

namespace BelnoTor
{
	/// <summary>
	/// Rules a contract offer may skip.
	/// </summary>
	[Flags]
	public enum OfferContractOptions
	{
		None = 0,
		/// <summary>
		/// Offer even with fewer players than contracts need, as long as the product is unlocked.
		/// </summary>
		IgnoreMinPlayerCountWithUnlock = 1
	}
}
