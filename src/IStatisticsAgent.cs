using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's figures shown in the companies overview.
	/// </summary>
	public interface IStatisticsAgent
	{
		ActorCashflow cashflow { get; }
		TechTree mainTechTree { get; }
		List<Product> topProduction { get; }
		List<Product> topSales { get; }
		List<Region> ownedPermits { get; }

		int CountBuildingsWithTag(BuildingTag tag);
	}
}
