using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Counts notable player actions for the game's statistics.
	/// </summary>
	public class AnalyticsManager : CachedManagerBehaviour<AnalyticsManager>
	{
		public DataCategory carFacilityCategory;

		public int buildingsConstructed { get; private set; }

		public int carFactoriesConstructed { get; private set; }

		public void BuidingConstructed(Building building)
		{
			this.buildingsConstructed++;
		}

		public void CarFactoryConstructed(Building building)
		{
			this.carFactoriesConstructed++;
		}
	}
}
