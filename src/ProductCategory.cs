/*
 * A product category whose price and growth multipliers are set once game data loads, taken from
 * the first modifier-info asset found. If no such asset exists, both multipliers stay zero.
 */
using UnityEngine;

namespace BelnoTor
{
	[System.Serializable]
	[CreateAssetMenu(menuName = "Rise of Industry/Category/Product Category")]
	public class ProductCategory : DataCategory, IGameDataLoadedListener
	{
		public float priceMultiplier { get; private set; }
		public float growthMultiplier { get; private set; }

		public void OnGameDataLoaded()
		{
			var modifiers = GameData.instance.GetAssetsRO(typeof(ProductCategoryModifierInfo));

			if (modifiers.count > 0)
			{
				var modifier = (ProductCategoryModifierInfo)modifiers[0];
				priceMultiplier = modifier.GetPriceModifier(this);
				growthMultiplier = modifier.GetGrowthModifier(this);
			}
		}
	}
}
