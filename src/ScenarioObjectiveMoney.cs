/*
 * Polls the local player's balance against data.amount at each day end. Progress is that ratio
 * clamped to 0..1, and the score is always the fixed score field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Met when the local player's balance reaches amount at a day's end.
	/// </summary>
	[CreateAssetMenu(menuName = "Scenarios/Objectives/Money")]
	public class ScenarioObjectiveMoney : ScenarioObjective<ScenarioObjectiveAmountData>
	{
		public int score = 1000;

		public override bool pollingEnabled => true;

		private double balance => ManagerBehaviour<MoneyManager>.instance.GetBalance(Player.localPlayer.money);

		public override bool PollCompletedOnDayEnd(GameDate today) => balance >= data.amount;

		/// <summary>
		/// For example, a balance of 250 against an amount of 1000 gives 0.25, and a negative
		/// balance gives 0.
		/// </summary>
		public override float GetProgress() => Mathf.Clamp01((float)(balance / data.amount));

		public override int CalculateScore() => score;

		public override bool Validate(ScenarioObjectiveAmountData data, ScenarioLocalizations localizations, IList<string> messages) => ScenarioObjectiveAmountData.Validate(data, messages);

		/// <summary>
		/// The base status text is used as a format string, with the balance as {0} and the amount
		/// as {1}.
		/// </summary>
		public override string GetStatus() => string.Format(base.GetStatus(), balance, data.amount);
	}
}
