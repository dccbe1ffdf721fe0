/*
 * Help trigger on game speed changes that passes only when the change is flagged as made by the
 * user.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Speed Change")]
	public class SpeedChangeCondition : HelpCondition<SpeedChangeEvent>
	{
		protected override bool Handle(SpeedChangeEvent e, IDictionary<string, object> arguments)
		{
			if (!e.userChanged)
			{
				return false;
			}
			return true;
		}
	}
}
