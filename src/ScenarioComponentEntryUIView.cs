using SVGImporter;

namespace BelnoTor
{
	/// <summary>
	/// One objective or event entry on a scenario screen.
	/// </summary>
	public class ScenarioComponentEntryUIView
	{
		public int index;
		public bool completed;
		public bool optional;
		public float progress;
		public float constraintProgress;
		public string description;
		public string status;
		public string constraintStatus;
		public SVGAsset icon;
	}
}
