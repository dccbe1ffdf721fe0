/*
 * An event-driven end condition that is met once a hostile takeover event names the local player
 * as the original owner. Its title and description come straight from the asset.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Hostile Takeover", menuName = "Rise of Industry/End Game/Hostile Takeover")]
	public class HostileTakeoverEventCondition : EndGameEventCondition<HostileTakeoverEvent>
	{
		[TextArea]
		public string title;

		[TextArea(3, 10)]
		public string description;

		public override string GetDescription()
		{
			return description;
		}

		public override string GetTitle()
		{
			return title;
		}

		protected override bool Check(HostileTakeoverEvent e)
		{
			return e.originalOwner == Player.localPlayer;
		}
	}
}
