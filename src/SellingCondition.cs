/*
 * Help trigger on product sales. It receives every performed game action and keeps only sales of
 * the configured product, optionally by the human player, below a price factor and from a given
 * building. The town, price factor and product name are passed to the help text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Selling Product")]
	public class SellingCondition : HelpCondition<GameActionPerformedEvent>
	{
		protected override bool Handle(GameActionPerformedEvent e, IDictionary<string, object> arguments)
		{
			ProductSoldGameAction productSoldGameAction = e.action as ProductSoldGameAction;
			if (productSoldGameAction == null)
			{
				return false;
			}
			if (onlySoldByHuman && productSoldGameAction.actor != Player.localPlayer)
			{
				return false;
			}
			// An unassigned productDefinition fails every sale, unlike the filters here that are
			// skipped when unset.
			if (!productDefinition || productSoldGameAction.product != productDefinition)
			{
				return false;
			}
			arguments.Add("targetTown", productSoldGameAction.shop.settlement.settlementName);
			// A negative priceBelow, with a default of -1, turns the price check off.
			if (priceBelow >= 0f)
			{
				ProductPricingInfo pricingInfo = ManagerBehaviour<GlobalMarket>.instance.GetPricingInfo(productDefinition);
				// Example: a market modifier of 0.1 and a shop modifier of -0.2 give 0.9, and an
				// actor modifier of 1 keeps it at 0.9, so a priceBelow of 1 passes.
				float priceFactor = (1f + pricingInfo.modifier + productSoldGameAction.shop.GetShopModifier(productDefinition, Player.localPlayer)) * productSoldGameAction.actor.modifiers.GetProductPriceModifier(productDefinition, null);
				if (priceFactor >= priceBelow)
				{
					return false;
				}
				// The standard P format shows 0.9 as roughly 90 %.
				arguments.Add("markup", priceFactor.ToString("P"));
			}
			if (building && productSoldGameAction.shop.building.prefab != building)
			{
				return false;
			}
			arguments.Add("product", productSoldGameAction.product.productName);
			return true;
		}

		[GameDataObjectProperty(typeof(ProductDefinition))]
		public ProductDefinition productDefinition;

		[GameDataObjectProperty(typeof(Building))]
		public Building building;

		public bool onlySoldByHuman;

		public float priceBelow = -1f;
	}
}
