using UnityEngine;

namespace BelnoTor {

[CreateAssetMenu(menuName = "BelnoTor/Product Generation World Event Objective"), SavegameGameDataObject(gameDataType="dynamicEventObjectives")]
public class ProductGenerationDynamicEventObjective : ProductTargetDynamicEventObjective {
	public override int NeededProduct(DynamicWorldEvent dynamicWorldEvent, ProductDefinition definition) {
		var workingRoutine = dynamicWorldEvent.objectiveChecker as WorldEventObjectiveCheckerProductGeneration;

		int neededProducts = 0;

		foreach (var productTarget in productTargets) {
			// Without a matching checker, ?? gives 0 for the whole sum; each target adds its
			// amount minus what has been produced, never below zero, so overproduction does not reduce the total.
			neededProducts += Mathf.Max(0, productTarget.amount - workingRoutine?.GetGeneratedProduct(dynamicWorldEvent, productTarget) ?? 0);
		}

		return neededProducts;
	}
}

}
