/*
 * A polled end condition that is met when the local player's sales of one product reach the target
 * amount. Sales are summed over every shop of every settlement that sells the product, within the
 * check period.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Product Sold Condition", menuName = "Rise of Industry/End Game/Product Realized Condition")]
	public class ProductSoldEndGameCondition : EndGameCondition
	{
		private const string PRODUCT_FORMAT_PARAM = "%p";
		private const string AMOUNT_FORMAT_PARAM = "%a";

		[UsedImplicitly]
		public int amount = 1;

		[GameDataObjectProperty(typeof(ProductDefinition))]
		[PrefabProperty]
		public ProductDefinition product;

		public GamePeriod checkPeriod;

		[TextArea]
		public string title;

		[TooltipAttribute("Description- %p: Product Name- %a: Product Amount")]
		[TextArea(3, 10)]
		public string description;

		/// <summary>
		/// The expanded description is built on the first request and reused afterward.
		/// </summary>
		private string _description;

		public override bool Check()
		{
			int sum = 0;

			foreach (var settlement in ManagerBehaviour<SettlementManager>.instance.settlements)
			{
				foreach (var shop in settlement.buildings.shops)
				{
					if(shop.sold.Contains(product))
					{
						sum += shop.GetSoldCount(Player.localPlayer, product, checkPeriod);
					}
				}
			}

			// For example, two shops reporting 30 and 25 give 55, which meets an amount of 50.
			return sum >= amount;
		}

		public override string GetTitle()
		{
			return title;
		}

		public override string GetDescription()
		{
			if (string.IsNullOrEmpty(_description))
			{
				// For example, "Sell %a %p" with an amount of 50 becomes "Sell 50 " followed by
				// the product name. The cache only refills while empty, so later changes to amount
				// or product do not appear.
				_description = description.Replace(PRODUCT_FORMAT_PARAM, product.productName)
										  .Replace(AMOUNT_FORMAT_PARAM, amount.ToString());
			}

			return _description;
		}
	}
}
