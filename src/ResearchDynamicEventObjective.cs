/*
 * Defines an objective that asks the player to research a number of tech tree unlocks matching one
 * target. An unlock matches if its tier is listed, if it is placed in a listed tree, or if it is
 * listed itself. IsEverythingUnlockedAlready runs that match over every unlock asset in the game
 * data. It gives the pooled list it received back to the pool before returning.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace BelnoTor {

[CreateAssetMenu(menuName = "BelnoTor/Research World Event Objective"), SavegameGameDataObject(gameDataType="dynamicEventObjectives")]
public class ResearchDynamicEventObjective : DynamicEventObjective {
	private const string RESEARCH_FORMAT_PARAM = "%r";

	[Serializable]
	public class ObjectiveResearchTarget {
		public string targetName;
		public int amount;

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public TechTreeUnlock[] fromUnlocks;
		[GameDataObjectProperty(typeof(TechTree))]
		public TechTree[] fromTechTrees;
		public int[] fromTiers;

		public bool FilterUnlock(TechTreeUnlock unlock) {
			// Tiers are checked first, then trees, then the explicit list; any single hit is
			// enough.
			foreach (int tier in fromTiers) {
				if (unlock.tier == tier) {
					return true;
				}
			}

			if (fromTechTrees != null) {
				foreach (TechTreeUnlock.TechTreePlacement treePlacement in unlock.trees) {
					if (Utils.ArrayContains(fromTechTrees, treePlacement.tree)) {
						return true;
					}
				}
			}

			if (fromUnlocks != null) {
				// With an explicit list present, its result decides the case; otherwise the unlock
				// does not match.
				return Utils.ArrayContains(fromUnlocks, unlock);
			}

			return false;
		}
	}

	[TextArea]
	public string descriptionText;
	public ObjectiveResearchTarget target;

	public override string Description(DynamicWorldEvent dynamicEvent) {
		// The placeholder becomes the amount and name, for example "3 Unlocks".
		return descriptionText.Replace(RESEARCH_FORMAT_PARAM, string.Format("{0} {1}", target.amount, target.targetName));
	}

	public bool IsEverythingUnlockedAlready(ITechTreeAgent agent) {
		var allUnlocks = GameData.instance.GetAssets<TechTreeUnlock>();

		// Stops at the first matching unlock the agent lacks, so the method also returns true when
		// no unlock matches the target at all.
		foreach (var unlock in allUnlocks) {
			if (target.FilterUnlock(unlock) && !agent.IsUnlocked(unlock)) {
				// The list goes back to the pool on both exit paths, so it must not be touched
				// after returning.
				ListPool<TechTreeUnlock>.Return(allUnlocks);
				return false;
			}
		}

		ListPool<TechTreeUnlock>.Return(allUnlocks);
		return true;
	}
}

}
