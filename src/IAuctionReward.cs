using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// What the winner of an auction gets.
	/// </summary>
	public interface IAuctionReward
	{
		void ClaimReward(IActor actor);

		/// <summary>
		/// Called instead of ClaimReward when the auction ends without a winner.
		/// </summary>
		void ResetReward();

		/// <summary>
		/// The object that notices about the auction point at.
		/// </summary>
		Component GetContext();

		void Serialize();

		void Deserialize();
	}
}
