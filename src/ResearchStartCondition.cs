/*
 * Help trigger when the local player starts research. A null or empty unlocks array accepts any
 * unlock, and queuedOnly rejects research flagged unlockedFromPoints.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Research Start")]
	public class ResearchStartCondition : HelpCondition<LocalPlayerResearchStartEvent>
	{
		protected override bool Handle(LocalPlayerResearchStartEvent e, IDictionary<string, object> arguments)
		{
			if (unlocks != null && unlocks.Length != 0 && !unlocks.ArrayContains(e.unlock))
			{
				return false;
			}
			if (queuedOnly && e.unlockedFromPoints)
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public TechTreeUnlock[] unlocks;

		public bool queuedOnly;
	}
}
