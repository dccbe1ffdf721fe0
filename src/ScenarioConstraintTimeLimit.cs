using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Fails once the game has run for the scenario's limit (its data, which starts as limit);
	/// scores the days that were left.
	/// </summary>
	[CreateAssetMenu(menuName = "Scenarios/Constraints/Time Limit")]
	public class ScenarioConstraintTimeLimit : ScenarioConstraint
	{
		public GamePeriod limit;

		public override bool pollingEnabled => true;

		private int daysPlayed => ManagerBehaviour<TimeManager>.instance.today.CountDays();

		private int limitDays => ((ScenarioConstraintTimeData)data).limit.CountDays();

		public override IScenarioConstraintData CreateData() => new ScenarioConstraintTimeData { limit = limit };

		public override bool PollFailed() => daysPlayed >= limitDays;

		public override float GetProgress() => Mathf.Clamp01((float)daysPlayed / limitDays);

		public override int CalculateScore() => Mathf.Max(0, limitDays - daysPlayed);

		public override string GetStatus() => string.Format(base.GetStatus(), limitDays - daysPlayed);
	}
}
