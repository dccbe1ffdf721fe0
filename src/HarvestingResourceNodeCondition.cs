/*
 * Help trigger on resource mining. It passes only for the local player's own mining and, when
 * onlyDepleted is set, only once the node's resourceAmount is zero or below.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Harvest Resource")]
	public class HarvestingResourceNodeCondition : HelpCondition<MineResourceEvent>
	{
		protected override bool Handle(MineResourceEvent e, IDictionary<string, object> arguments)
		{
			if (e.owner != Player.localPlayer || (onlyDepleted && e.resourceNode.resourceAmount > 0))
			{
				return false;
			}
			return true;
		}

		public bool onlyDepleted;
	}
}
