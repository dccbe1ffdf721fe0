/*
 * Decides whether a product is selected by a filter, and whether two filters share any criterion.
 * A product matches through the all flag, an explicit list, a shared tag, its category, or by
 * being a recipe result of one of the listed producer buildings.
 */
using System;

namespace BelnoTor {
[Serializable]
public class WorldEventProductFilter : WorldEventEffectFilterWithAmount {
	public bool fromAll;
	[GameDataObjectProperty(typeof(ProductDefinition))]
	public ProductDefinition[] fromProducts;
	[GameDataObjectProperty(typeof(ProductTag))]
	public ProductTag[] fromTags;
	[GameDataObjectProperty(typeof(DataCategory), "productCategories")]
	public DataCategory[] categoryRestrictions;
	[GameDataObjectProperty(typeof(Building))]
	public Building[] producers;

	#region Filtering

	public bool FilterProduct(ProductDefinition definition) {
		// A null product never matches, even when fromAll is set.
		if (definition == null) {
			return false;
		}

		if (fromAll) {
			return true;
		}

		// Only producers gets a null check; the other three arrays are read directly.
		foreach (var product in fromProducts) {
			if (product == definition) {
				return true;
			}
		}

		if (definition.HasAnyTag(fromTags)) {
			return true;
		}

		if (definition.category.IsInAnyCategory(categoryRestrictions)) {
			return true;
		}

		// Walks every recipe of every producer, so it runs last; a producer without a recipe user
		// is skipped.
		if (producers != null) {
			foreach (var producer in producers) {
				var recipeUser = producer.recipeUser;
				if (recipeUser != null) {
					foreach (Recipe recipe in recipeUser.availableRecipes) {
						foreach (var product in recipe.result) {
							if (definition == product.definition) {
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// This filter's products are checked against the other's list, tags and categories. After that
	/// the two filters are compared for shared tags, categories and producers. The other filter's
	/// products are not checked against this filter's tags or categories, so the result can depend
	/// on which side calls.
	/// </summary>
	public bool Overlaps(WorldEventProductFilter other) {
		if (fromAll || other.fromAll) {
			return true;
		}

		// Product A in ProductFilter1, B in ProductFilter2, if A == B -> overlap
		foreach (var product1 in fromProducts) {
			if (Utils.ArrayContains(other.fromProducts, product1) || product1.HasAnyTag(other.fromTags) || product1.category.IsInAnyCategory(other.categoryRestrictions)) {
				return true;
			}
		}

		// Tag A in ProductFilter1, B in ProductFilter2, if A == B -> overlap
		foreach (var tag in fromTags) {
			if (Utils.ArrayContains(other.fromTags, tag)) {
				return true;
			}
		}

		// Category A in ProductFilter1, B in ProductFilter2, if A == B -> overlap
		foreach (var category in categoryRestrictions) {
			if (Utils.ArrayContains(other.categoryRestrictions, category)) {
				return true;
			}
		}

		// Producers overlap only when the same building is listed in both; their recipe outputs
		// are not compared.
		foreach (var producer in producers) {
			if (Utils.ArrayContains(other.producers, producer)) {
				return true;
			}
		}

		return false;
	}

#endregion
}

}
