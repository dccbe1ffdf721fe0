/*
 * Help trigger on opening a fullscreen panel. An empty panelName accepts any panel; otherwise the
 * panel's GameObject name must equal it exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Open Fullscreen Panel")]
	public class OpenFullscreenPanelCondition : HelpCondition<FullscreenPanelOpenEvent>
	{
		protected override bool Handle(FullscreenPanelOpenEvent e, IDictionary<string, object> arguments)
		{
			if (!string.IsNullOrEmpty(panelName) && e.panelGameObject.name != panelName)
			{
				return false;
			}
			return true;
		}

		[NonLocalizedField]
		public string panelName;
	}
}
