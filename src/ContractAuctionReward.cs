using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A contract handed to the auction's winner.
	/// </summary>
	[SavegameSpecialSerialized]
	public class ContractAuctionReward : IAuctionReward
	{
		[SavegameSerialized]
		public Contract contract;

		public void ClaimReward(IActor actor)
		{
			actor.contracts.AcceptContract(contract);
		}

		/// <summary>
		/// Nobody won: the offer lapses.
		/// </summary>
		public void ResetReward()
		{
			contract.Deprecate();
		}

		public Component GetContext()
		{
			return contract.target;
		}

		public void Serialize()
		{
			if (contract.target == null)
			{
				contract.Deprecate();
			}
		}

		public void Deserialize()
		{
			if (contract.target == null)
			{
				contract.Deprecate();
			}
		}

		public override string ToString()
		{
			return contract.ToString();
		}
	}
}
