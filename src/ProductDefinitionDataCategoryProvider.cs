/*
 * Overrides a product's category using the tier of its first recipe as an index into
 * tierToCategory. Products with no recipe, or with a tier past the end of the list, keep their own
 * category. For example, tier 2 with three entries gives the third entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/Product Definition Data Category Override")]
	public class ProductDefinitionDataCategoryProvider
		: ScriptableObject
		, IDataCategoryProvider<ProductDefinition>
	{
		[GameDataObjectProperty(typeof(DataCategory), nameof(GameData.productCategories))]
		public List<DataCategory> tierToCategory;
		
		public DataCategory GetOverrideCategory(ProductDefinition obj)
		{
			var recipes = RecipeDatabase.instance.GetRecipes(obj);
			
			if (recipes.count == 0)
			{
				return obj.category;
			}
			
			var recipe = recipes[0];
			
			if (recipe.tier >= tierToCategory.Count)
			{
				return obj.category;
			}
			
			return tierToCategory[recipe.tier];
		}
	}
}
