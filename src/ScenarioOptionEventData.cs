using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Serialized events option state: one entry per world event with its selection and settings.
	/// </summary>
	[Serializable]
	public class ScenarioOptionEventData
	{
		public List<ScenarioEventsListViewUI.ScenarioEventEntry> events = new List<ScenarioEventsListViewUI.ScenarioEventEntry>();
	}
}
