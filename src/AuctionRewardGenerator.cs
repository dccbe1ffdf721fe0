using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Data asset an auction definition keeps to make the rewards of its auctions.
	/// </summary>
	[SavegameGameDataObject]
	public abstract class AuctionRewardGenerator : ScriptableObject
	{
	}
}
