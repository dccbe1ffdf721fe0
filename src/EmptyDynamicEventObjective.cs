/*
 * Defines an objective asset with no goal, whose description is always the fixed text DO NOTHING.
 */
using UnityEngine;

namespace BelnoTor {

[CreateAssetMenu(menuName = "BelnoTor/Empty World Event Objective"), SavegameGameDataObject(gameDataType="dynamicEventObjectives")]
public class EmptyDynamicEventObjective : DynamicEventObjective {
	public override string Description(DynamicWorldEvent dynamicEvent) {
		return "DO NOTHING";
	}
}

}
