using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Per-scenario data of an objective that asks for an amount (of money, of a product).
	/// </summary>
	[System.Serializable]
	[SavegameSpecialSerialized]
	public class ScenarioObjectiveAmountData : ScenarioObjective.EmptyData
	{
		[SavegameSerialized]
		public int amount = 100;

		/// <summary>
		/// An amount below one can't be reached as asked; missing data takes the default.
		/// </summary>
		public static bool Validate(ScenarioObjectiveAmountData data, IList<string> messages)
		{
			if (data != null && data.amount < 1)
			{
				messages.Add("An objective asks for an amount of " + data.amount + ".");
				return false;
			}

			return true;
		}
	}
}
