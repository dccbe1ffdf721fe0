/*
 * Help trigger at the start of a settlement advancement stage. startedOnly requires the started
 * flag, and playerOwnedRegion requires a permit held by the local player. In every case the
 * settlement's region must have a taken permit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Settlement Advancement")]
	public class SettlementGrowthCondition : HelpCondition<SettlementAdvancementStageStartEvent>
	{
		protected override bool Handle(SettlementAdvancementStageStartEvent e, IDictionary<string, object> arguments)
		{
			if (startedOnly && !e.started)
			{
				return false;
			}
			if (playerOwnedRegion && !ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(Player.localPlayer, e.settlement.region, null))
			{
				return false;
			}
			return ManagerBehaviour<PermitManager>.instance.IsPermitTaken(e.settlement.region, null);
		}

		public bool startedOnly;

		public bool playerOwnedRegion;
	}
}
