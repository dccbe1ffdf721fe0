/*
 * Help trigger that passes on every ToggleDispatchEvent, so its info shows the first time the
 * event arrives while CanShow allows it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Toggle Dispatch")]
	public class ToggleDispatchCondition : HelpCondition<ToggleDispatchEvent>
	{
		protected override bool Handle(ToggleDispatchEvent e, IDictionary<string, object> arguments)
		{
			return true;
		}
	}
}
