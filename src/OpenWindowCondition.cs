/*
 * Help trigger on opening a window. An empty windowName accepts every window; otherwise the window
 * controller's object name must match it exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Open Window")]
	public class OpenWindowCondition : HelpCondition<UIOpenedEvent>
	{
		protected override bool Handle(UIOpenedEvent e, IDictionary<string, object> arguments)
		{
			if (!string.IsNullOrEmpty(windowName) && e.windowController.name != windowName)
			{
				return false;
			}
			return true;
		}

		[NonLocalizedField]
		public string windowName;
	}
}
