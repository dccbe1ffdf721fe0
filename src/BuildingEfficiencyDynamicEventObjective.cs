/*
 * Defines an objective asset that is met when a building's efficiency hits a target. The target is
 * either an exact value or a signed change from an efficiency recorded earlier. Its description
 * fills a template with the region's settlement name and the name of the building prefab chosen
 * for the event. That prefab comes from the event's objective checker, so this objective relies on
 * being paired with the building-efficiency checker.
 */
using System;
using UnityEngine;

namespace BelnoTor {

[CreateAssetMenu(menuName = "BelnoTor/Building Efficiency World Event Objective"), SavegameGameDataObject(gameDataType="dynamicEventObjectives")]
public class BuildingEfficiencyDynamicEventObjective : DynamicEventObjective {
	private const string SETTLEMENT_FORMAT_PARAM = "%s";
	private const string BUILDINGS_FORMAT_PARAM = "%b";

	[Serializable]
	public class ObjectiveBuildingTarget {
		public string name;
		public WorldEventBuildingFilter buildingFilter;
	}

	[Serializable]
	public class ObjectiveEfficiencyTarget {
		[Serializable]
		public enum EfficiencyTargetType {
			ABSOLUTE,
			RELATIVE
		}
		public float target;
		public EfficiencyTargetType targetType;
	}

	[TextArea]
	public string descriptionText;
	[GameDataObjectProperty(typeof(Building))]
	public Building[] possiblePrefabs;
	public ObjectiveEfficiencyTarget efficiencyTarget;

	public bool TargetFullfilled(BuildingEfficiency buildingEfficiency, float originalEfficiency) {
		if (efficiencyTarget.targetType == ObjectiveEfficiencyTarget.EfficiencyTargetType.ABSOLUTE) {
			// ABSOLUTE uses Mathf.Approximately, so only an efficiency equal to the target within
			// float tolerance counts; overshooting it does not.
			return Mathf.Approximately(buildingEfficiency.efficiency, efficiencyTarget.target);
		}
		else if (efficiencyTarget.targetType == ObjectiveEfficiencyTarget.EfficiencyTargetType.RELATIVE) {
			float diff = buildingEfficiency.efficiency - originalEfficiency;
			// RELATIVE needs a change at least as large as the target, in the same direction. With
			// target -0.2, a drop from 1.0 to 0.9 gives diff -0.1, too small, while 1.0 to 0.7
			// gives -0.3 and passes. Unity's Mathf.Sign returns 1 for 0, so a target of 0 accepts
			// any non-negative change.
			return Mathf.Abs(diff) >= Mathf.Abs(efficiencyTarget.target) && Mathf.Sign(diff) == Mathf.Sign(efficiencyTarget.target);
		}
		else {
			return false;
		}
	}

	public override string Description(DynamicWorldEvent dynamicEvent) {
		var worldEventObjectiveChecker = dynamicEvent.objectiveChecker as WorldEventObjectiveCheckerBuildingEfficiency;
		// Replacements run in order, %s first and then %b, on the text produced so far.
		return descriptionText
				.Replace(SETTLEMENT_FORMAT_PARAM, dynamicEvent.region.settlement.settlementName)
				.Replace(BUILDINGS_FORMAT_PARAM, worldEventObjectiveChecker.SelectedPrefab(dynamicEvent).buildingName);
	}
}

}
