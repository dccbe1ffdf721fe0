/*
 * Filter data choosing recipes by an all flag, a recipe list, and result products or result
 * product tags, plus an inherited amount.
 */
using System;

namespace BelnoTor {

[Serializable]
public class WorldEventRecipeFilter : WorldEventEffectFilterWithAmount {
	public bool fromAll;
	[GameDataObjectProperty(typeof(Recipe))]
	public Recipe[] fromRecipes;

	[GameDataObjectProperty(typeof(ProductDefinition))]
	public ProductDefinition[] resultProducts;
		
	[GameDataObjectProperty(typeof(ProductTag))]
	public ProductTag[] resultProductsTags;
}

}
