/*
 * Help trigger on the death of a residential building. It passes only if the building's region has
 * a taken permit: one held by the local player when humanOwnedRegionOnly is set, otherwise one
 * held by anyone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Residential Death")]
	public class ResidentialDeathCondition : HelpCondition<ResidentialBuildingDeathEvent>
	{
		protected override bool Handle(ResidentialBuildingDeathEvent e, IDictionary<string, object> arguments)
		{
			if (humanOwnedRegionOnly)
			{
				return ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(Player.localPlayer, e.building.region, null);
			}
			return ManagerBehaviour<PermitManager>.instance.IsPermitTaken(e.building.region, null);
		}

		public bool humanOwnedRegionOnly;
	}
}
