namespace BelnoTor
{
	/// <summary>
	/// Per-run data of one scenario objective; kept in ScenarioData and cloned from the definition.
	/// </summary>
	public interface IScenarioObjectiveData
	{
		ScenarioObjectiveBoolLogicType boolLogicType { get; set; }

		IScenarioObjectiveData Clone();
	}
}
