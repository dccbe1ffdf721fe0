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

		/// <summary>
		/// The settlement hands its offer over, as when a player accepts it in its panel.
		/// </summary>
		public void ClaimReward(IActor actor)
		{
			ISettlementContractsManager offers = (contract.issuer as SettlementBase)?.contracts;
			if (offers != null && offers.currentContract == contract)
			{
				offers.AcceptContract();
			}
			actor.contracts.AcceptContract(contract);
		}

		/// <summary>
		/// Nobody won: the offer lapses, unless its settlement handed it over meanwhile (accepted in
		/// the town centre panel).
		/// </summary>
		public void ResetReward()
		{
			ISettlementContractsManager offers = (contract.issuer as SettlementBase)?.contracts;
			if (offers == null || offers.currentContract == contract)
			{
				contract.Deprecate();
			}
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
