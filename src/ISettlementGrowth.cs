using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Population growth of a settlement, driven by the products it consumes and capped by tier.
	/// </summary>
	public interface ISettlementGrowth
	{
		bool populationLimitReached { get; }

		int GetTierThreshold(SettlementTier tier);

		SettlementTier GetTierForCurrentPopulation();

		bool TryGrow(Dictionary<ProductDefinition, int> consumedProducts);

		void ChangePopulation(int amount);

		bool IsGrowing();

		bool IsProspering();

		bool IsWaitingForSponsor();
	}
}
