using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Met when the local player's buildings have produced amount of product since the game began,
	/// as the scenario manager's recipe user tracker counts it at each day's end.
	/// </summary>
	[CreateAssetMenu(menuName = "Scenarios/Objectives/Production")]
	public class ScenarioObjectiveProduction : ScenarioObjective<ScenarioObjectiveAmountData>
	{
		[GameDataObjectProperty(typeof(ProductDefinition))]
		public ProductDefinition product;

		public int score = 1000;

		public override bool pollingEnabled => true;

		private int produced => ManagerBehaviour<ScenarioManager>.instance.recipeUserTracker.GetProductionInRange(product, Player.localPlayer, GameDate.MIN_DATE, ManagerBehaviour<TimeManager>.instance.today);

		public override bool PollCompletedOnDayEnd(GameDate today) => produced >= data.amount;

		public override float GetProgress() => Mathf.Clamp01((float)produced / data.amount);

		public override int CalculateScore() => score;

		public override bool Validate(ScenarioObjectiveAmountData data, ScenarioLocalizations localizations, IList<string> messages) => ScenarioObjectiveAmountData.Validate(data, messages);

		public override string GetStatus() => string.Format(base.GetStatus(), produced, data.amount, product.productName);
	}
}
