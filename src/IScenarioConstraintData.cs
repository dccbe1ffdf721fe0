namespace BelnoTor
{
	/// <summary>
	/// Per-run data of one scenario constraint; kept in ScenarioData and cloned from the definition.
	/// </summary>
	public interface IScenarioConstraintData
	{
		IScenarioConstraintData Clone();
	}
}
