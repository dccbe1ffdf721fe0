using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Card of the auction panel that shows what one kind of auction is about.
	/// </summary>
	public abstract class AuctionInfoUI : MonoBehaviour
	{
		public abstract void Initialize(Auction auction);
	}
}
