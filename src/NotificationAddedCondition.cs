/*
 * Help trigger on new notifications. With specification unassigned, any notification passes;
 * otherwise only notifications whose specification is that same asset pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Notification Added")]
	public class NotificationAddedCondition : HelpCondition<NotificationAddedEvent>
	{
		protected override bool Handle(NotificationAddedEvent e, IDictionary<string, object> arguments)
		{
			if (specification && e.notification.specification != specification)
			{
				return false;
			}
			return true;
		}

		public NotificationSpecification specification;
	}
}
