using UnityEngine;

namespace BelnoTor {

[CreateAssetMenu(menuName = "BelnoTor/Product Generation World Event Objective"), SavegameGameDataObject(gameDataType="dynamicEventObjectives")]
public class ProductGenerationDynamicEventObjective : ProductTargetDynamicEventObjective {
	public override int NeededProduct(DynamicWorldEvent dynamicWorldEvent, ProductDefinition definition) {
		var workingRoutine = dynamicWorldEvent.objectiveChecker as WorldEventObjectiveCheckerProductGeneration;

		int neededProducts = 0;

		if (FilterProduct(definition, out var productTarget)) {
			// Without a matching checker, ?? gives 0; the first target that takes the product gives its
			// amount minus what has been produced, never below zero.
			neededProducts += Mathf.Max(0, productTarget.amount - workingRoutine?.GetGeneratedProduct(dynamicWorldEvent, productTarget) ?? 0);
		}

		return neededProducts;
	}
}

}
