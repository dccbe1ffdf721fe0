/*
 * Serializable option data: the win-one mode flag and the selected objective categories.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	[Serializable]
	public class ScenarioOptionObjectivesData
	{
		public bool winOneMode;
		public List<ScenarioObjectivesListViewUI.ObjectiveCat> categories = new List<ScenarioObjectivesListViewUI.ObjectiveCat>();
	}
}
