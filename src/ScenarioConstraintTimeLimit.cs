using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Fails once the game has run for limit; scores the days that were left.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Scenarios/Constraints/Time Limit")]
	public class ScenarioConstraintTimeLimit : ScenarioConstraint
	{
		public GamePeriod limit;

		public override bool pollingEnabled => true;

		private int daysPlayed => ManagerBehaviour<TimeManager>.instance.today.CountDays();

		public override bool PollFailed() => daysPlayed >= limit.CountDays();

		public override float GetProgress() => Mathf.Clamp01((float)daysPlayed / limit.CountDays());

		public override int CalculateScore() => Mathf.Max(0, limit.CountDays() - daysPlayed);

		public override string GetStatus() => string.Format(base.GetStatus(), limit.CountDays() - daysPlayed);
	}
}
