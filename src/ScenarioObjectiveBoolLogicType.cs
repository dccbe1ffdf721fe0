namespace BelnoTor
{
	/// <summary>
	/// How an objective counts toward completing its scenario.
	/// </summary>
	public enum ScenarioObjectiveBoolLogicType
	{
		Normal,
		Optional
	}
}
