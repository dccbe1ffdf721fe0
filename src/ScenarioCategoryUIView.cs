using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// One category on a scenario screen with the objective or event entries listed under it.
	/// </summary>
	public class ScenarioCategoryUIView
	{
		public string name;
		public ScenarioCategory category;
		public List<ScenarioComponentEntryUIView> elements = new List<ScenarioComponentEntryUIView>();
	}
}
