/*
 * Help trigger checked through HelpTickEvent, which HelpManager dispatches every frame while
 * conditions are active. It passes once enough game days have passed since the start date and
 * enough unscaled seconds have passed since launch and since the last shown help. Optionally, it
 * also requires recent months without profit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Time Pass")]
	public class TimePassCondition : HelpCondition<HelpTickEvent>
	{
		protected override bool Handle(HelpTickEvent e, IDictionary<string, object> arguments)
		{
			// Years, months and days are combined into one day count; all three default to 1.
			int days = new GameDate(minYearsFromStart, minMonthsFromStart, minDaysFromStart).CountDays();
			if (ManagerBehaviour<TimeManager>.instance.today.CountDays() - ManagerBehaviour<TimeManager>.instance.startDate.CountDays() < days)
			{
				return false;
			}
			if (Time.unscaledTime < minSecondsAfterStart)
			{
				return false;
			}
			if (Time.unscaledTime - ManagerBehaviour<HelpManager>.instance.LastHelpUnscaledTime < minSecondsAfterLastHelp)
			{
				return false;
			}
			if (negativeCashFlow)
			{
				// Checks whole calendar months before the current one. On 15 March with
				// cashLookbackMonths set to 2, it checks February and then January, and fails if
				// either shows a profit above zero. A value of 0 skips the check.
				for (int i = 0; i < cashLookbackMonths; i++)
				{
					GameDate gameDate = new GameDate(ManagerBehaviour<TimeManager>.instance.today.Year, ManagerBehaviour<TimeManager>.instance.today.Month, 1);
					if (Player.localPlayer.Get<IMoneyAgent>().GetProfit(gameDate.AddMonths(-(i + 1)), gameDate.AddMonths(-i)) > 0.0)
					{
						return false;
					}
				}
			}
			return true;
		}

		public float minSecondsAfterStart;

		public float minSecondsAfterLastHelp;

		public int minDaysFromStart = 1;

		public int minMonthsFromStart = 1;

		public int minYearsFromStart = 1;

		public bool negativeCashFlow;

		public int cashLookbackMonths;
	}
}
