/*
 * Help trigger when the world becomes ready. onlyOnCreation skips loaded saves and onlyOnLoading
 * skips new games, so setting both rejects every event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/World Ready")]
	public class WorldReadyCondition : HelpCondition<WorldReadyEvent>
	{
		protected override bool Handle(WorldReadyEvent e, IDictionary<string, object> arguments)
		{
			if (onlyOnCreation && e.isLoadedFromSavegame)
			{
				return false;
			}
			if (onlyOnLoading && !e.isLoadedFromSavegame)
			{
				return false;
			}
			return true;
		}

		public bool onlyOnCreation;

		public bool onlyOnLoading;
	}
}
