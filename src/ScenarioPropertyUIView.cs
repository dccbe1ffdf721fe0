namespace BelnoTor
{
	/// <summary>
	/// One setting of a scenario as listed on the scenario screen.
	/// </summary>
	public class ScenarioPropertyUIView
	{
		public string name;
		public string value;
	}
}
