/*
 * Records the actor's unlocks when the event begins. It counts as completed once the unlocks
 * gained since then that the target's filter accepts reach the target amount.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Counts the unlocks of the objective's target that the actor gains while the event runs.
	/// </summary>
	[SavegameSpecialSerialized]
	public class WorldEventObjectiveCheckerResearch : WorldEventObjectiveChecker
	{
		[SavegameSerialized(isGameDataEntity = true)]
		private List<TechTreeUnlock> _unlockedAtStart = new List<TechTreeUnlock>();

		public override void Begin(DynamicWorldEvent dynamicEvent, IActor actor)
		{
			base.Begin(dynamicEvent, actor);
			_unlockedAtStart.AddRange(actor.techTree.GetUnlocked());
		}

		public override bool IsCompleted(DynamicWorldEvent dynamicEvent)
		{
			ResearchDynamicEventObjective objective = (ResearchDynamicEventObjective)dynamicEvent.dynamicData.objective;
			int researched = 0;
			foreach (TechTreeUnlock unlock in actor.techTree.GetUnlocked())
			{
				// Unlocks owned at Begin never count: with target amount 2 and one new matching
				// unlock, the objective stays incomplete.
				if (objective.target.FilterUnlock(unlock) && !_unlockedAtStart.Contains(unlock))
				{
					researched++;
				}
			}
			return researched >= objective.target.amount;
		}
	}
}
