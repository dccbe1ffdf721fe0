/*
 * Help trigger on opening a world-event notification. With worldEventData unassigned, every such
 * event passes; otherwise only notifications for that same event data asset pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Expand World Event")]
	public class ExpandWorldEventCondition : HelpCondition<WorldEventNotificationOpenedEvent>
	{
		protected override bool Handle(WorldEventNotificationOpenedEvent e, IDictionary<string, object> arguments)
		{
			if (worldEventData && e.eventData != worldEventData)
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(StaticWorldEventData))]
		public StaticWorldEventData worldEventData;
	}
}
