/*
 * A polled end condition that is met only when at least one settlement exists and every settlement
 * is dead.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Settlements All Dead", menuName = "Rise of Industry/End Game/Settlements All Dead")]
	public class SettlementsAllDeadCondition : EndGameCondition
	{
		[TextArea]
		public string title;

		[FormerlySerializedAs("_description")]
		[TextArea(3, 10)]
		public string description;

		public override bool Check()
		{
			// With no settlements the condition fails, so an empty map never counts as all dead.
			if (ManagerBehaviour<SettlementManager>.instance.settlementCount == 0)
			{
				return false;
			}

			foreach (var settlement in ManagerBehaviour<SettlementManager>.instance.settlements)
			{
				if(!settlement.isDead)
				{
					return false;
				}
			}

			return true;
		}

		public override string GetTitle()
		{
			return title;
		}

		public override string GetDescription()
		{
			return description;
		}
	}
}
