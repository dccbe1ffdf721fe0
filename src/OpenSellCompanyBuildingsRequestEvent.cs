/*
 * Event payload carrying the buildings to offer for sale; the confirmation popup later returns the
 * list to its pool.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	public struct OpenSellCompanyBuildingsRequestEvent
	{
		public readonly List<Building> buildingsToSell;

		public OpenSellCompanyBuildingsRequestEvent(List<Building> buildingsToSell)
		{
			this.buildingsToSell = buildingsToSell;
		}
	}
}
