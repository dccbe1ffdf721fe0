/*
 * Help trigger when pollution efficiency becomes critical. With humanOnly set, it passes only for
 * events whose actor is the local player; otherwise it passes for every actor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Pollution Efficiency Critical")]
	public class PollutionEfficiencyCriticalCondition : HelpCondition<PollutionEfficiencyCriticalEvent>
	{
		protected override bool Handle(PollutionEfficiencyCriticalEvent e, IDictionary<string, object> arguments)
		{
			return !humanOnly || e.actor == Player.localPlayer;
		}

		public bool humanOnly;
	}
}
