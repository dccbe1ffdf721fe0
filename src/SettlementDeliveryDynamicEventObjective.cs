/*
 * Defines a delivery objective for the event region's settlement, with the settlement name and the
 * product list placed into its description. Its target building is the region's regional building.
 * The amount still needed of each product is handed to the event's settlement-delivery checker.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace BelnoTor {
[CreateAssetMenu(menuName = "BelnoTor/Settlement Delivery World Event Objective"), SavegameGameDataObject(gameDataType="dynamicEventObjectives")]
public class SettlementDeliveryDynamicEventObjective : ProductTargetDynamicEventObjective, ITargetedObjective {
	private const string SETTLEMENT_FORMAT_PARAM = "%s";

	public override string Description(DynamicWorldEvent dynamicEvent) {
		return descriptionText
				.Replace(SETTLEMENT_FORMAT_PARAM, dynamicEvent.region.settlement.settlementName)
				.Replace(PRODUCTS_FORMAT_PARAM, GenerateProductList());
	}

	public Building GetTargetBuilding(DynamicWorldEvent dynamicWorldEvent) {
		return dynamicWorldEvent.region.regionalBuilding;
	}

	public override int NeededProduct(DynamicWorldEvent dynamicWorldEvent, ProductDefinition definition) {
		var workingRoutine = dynamicWorldEvent.objectiveChecker as WorldEventObjectiveCheckerSettlementDelivery;
		// If the event's checker is null or of another kind, the cast yields null and the
		// objective asks for 0 of the product.
		return workingRoutine?.NeededProductAmount(dynamicWorldEvent, definition) ?? 0;
	}
}

}
