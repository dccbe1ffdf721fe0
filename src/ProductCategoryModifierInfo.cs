/*
 * Maps product categories to price, growth and demand-cap modifiers. Each getter finds the
 * category's entry by linear search and falls back to the matching default when there is none.
 * Product overloads first cast the product's category to a product category, which throws if it is
 * some other category type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Product/Modifier Info")]
	public class ProductCategoryModifierInfo : ScriptableObject
	{
		public float defaultPriceModifier = 1;
		public float defaultGrowthModifier = 1;
		/// <summary>
		/// Used for any category that has no entry.
		/// </summary>
		public RangedInt defaultDemandCap = new RangedInt(100, 1000);
		
		public List<Entry> modifiers;

		public RangedInt GetDemandCap(ProductDefinition product)
		{
			return GetDemandCap((ProductCategory)product.category);
		}
		
		public RangedInt GetDemandCap(ProductCategory category)
		{
			return GetEntry(category)?.demandCap ?? defaultDemandCap;
		}
		
		public float GetPriceModifier(ProductCategory category)
		{
			return GetEntry(category)?.priceModifier ?? defaultPriceModifier;
		}
		
		public float GetPriceModifier(ProductDefinition product)
		{
			return GetPriceModifier((ProductCategory)product.category);
		}
		
		public float GetGrowthModifier(ProductCategory category)
		{
			return GetEntry(category)?.growthModifier ?? defaultGrowthModifier;
		}
		
		public float GetGrowthModifier(ProductDefinition product)
		{
			return GetGrowthModifier((ProductCategory)product.category);
		}
		
		public bool HasCategory(ProductCategory category)
		{
			return GetEntry(category) != null;
		}
		public bool HasProduct(ProductDefinition product)
		{
			return HasCategory((ProductCategory)product.category);
		}
		
		/// <summary>
		/// Returns the first matching entry, so a later duplicate entry for the same category is
		/// never read. Returns null when nothing matches.
		/// </summary>
		private Entry GetEntry(ProductCategory category)
		{
			foreach (Entry entry in modifiers)
			{
				if (entry.category == category)
				{
					return entry;
				}
			}

			return null;
		}

		[System.Serializable]
		public class Entry
		{
			[GameDataObjectProperty]
			public ProductCategory category;

			public float priceModifier;
			public float growthModifier;
			public RangedInt demandCap;
		}
	}
}
