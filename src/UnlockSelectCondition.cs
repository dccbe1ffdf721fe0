/*
 * Help trigger on selecting a tech tree unlock. A null or empty unlocks array accepts any unlock,
 * and lockedOnly rejects unlocks the local player already has.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Unlock Select")]
	public class UnlockSelectCondition : HelpCondition<UnlockSelectEvent>
	{
		protected override bool Handle(UnlockSelectEvent e, IDictionary<string, object> arguments)
		{
			if (unlocks != null && unlocks.Length != 0 && !unlocks.ArrayContains(e.unlock))
			{
				return false;
			}
			if (lockedOnly && Player.localPlayer.techTree.IsUnlocked(e.unlock))
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public TechTreeUnlock[] unlocks;

		public bool lockedOnly;
	}
}
