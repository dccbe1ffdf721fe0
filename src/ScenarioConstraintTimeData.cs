namespace BelnoTor
{
	/// <summary>
	/// Per-scenario data of a time limit: how long the scenario may run.
	/// </summary>
	[System.Serializable]
	[SavegameSpecialSerialized]
	public class ScenarioConstraintTimeData : ScenarioConstraint.EmptyData
	{
		[SavegameSerialized]
		public GamePeriod limit;
	}
}
