/*
 * Precomputes, for each effect filter object, the products, buildings or recipes in GameData that
 * it selects, so a later lookup by filter is a single dictionary read. Initialize walks the static
 * events' effects at one difficulty and the positive and negative additional effects of the
 * dynamic events. For each effect it evaluates only the filter that the effect's type uses.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelnoTor
{
	/// <summary>
	/// The game data each effect filter of a set of events selects: products, buildings or
	/// recipes, by the filter's kind. Fill it with Initialize, then look a filter up.
	/// </summary>
	public class WorldEventFilterCache
	{
		private readonly Dictionary<WorldEventEffectFilter, List<object>> _elements = new Dictionary<WorldEventEffectFilter, List<object>>();

		/// <summary>
		/// An unknown filter gives a new empty list that is not stored; cached lists are shared, so
		/// callers should not change them.
		/// </summary>
		public List<object> this[WorldEventEffectFilter filter] => _elements.TryGetValue(filter, out List<object> elements) ? elements : new List<object>();

		/// <summary>
		/// These three tests decide which filter of an effect is used; an effect of any other type
		/// adds nothing.
		/// </summary>
		public static bool NeedsProducts(WorldEventEffectType type)
		{
			return type == WorldEventEffectType.ProductPrice || type == WorldEventEffectType.ProductDemand;
		}

		public static bool NeedsBuildings(WorldEventEffectType type)
		{
			return type == WorldEventEffectType.BuildingEfficiency || type == WorldEventEffectType.BuildingUpkeep || type == WorldEventEffectType.BuildingCost;
		}

		public static bool NeedsRecipes(WorldEventEffectType type)
		{
			return type == WorldEventEffectType.RecipeDuration;
		}

		public void Clear()
		{
			_elements.Clear();
		}

		/// <summary>
		/// Adds the filters of the static events' effects at the difficulty and of the dynamic
		/// events' additional effects.
		/// </summary>
		public void Initialize(StaticWorldEventData[] staticEvents, DynamicWorldEventData[] dynamicEvents, int difficulty)
		{
			foreach (StaticWorldEventData staticEvent in staticEvents)
			{
				AddEffects(staticEvent.GetDifficulty(difficulty).effects);
			}
			foreach (DynamicWorldEventData dynamicEvent in dynamicEvents)
			{
				AddEffects(dynamicEvent.GetAddionalEffects(DynamicWorldEventData.DynamicEffectType.POSITIVE));
				AddEffects(dynamicEvent.GetAddionalEffects(DynamicWorldEventData.DynamicEffectType.NEGATIVE));
			}
		}

		private void AddEffects(IEnumerable<WorldEventEffectData> effects)
		{
			if (effects == null)
			{
				return;
			}
			foreach (WorldEventEffectData effect in effects)
			{
				// Keyed by filter object, so a filter shared by several effects is built once. A
				// filter on an effect whose type does not use it is skipped.
				if (NeedsProducts(effect.type) && effect.productFilter != null && !_elements.ContainsKey(effect.productFilter))
				{
					// ToList fixes the selection now; assets added later appear only after Clear
					// and a new Initialize.
					_elements[effect.productFilter] = GameData.instance.GetAssets<ProductDefinition>().Where(effect.productFilter.FilterProduct).Cast<object>().ToList();
				}
				if (NeedsBuildings(effect.type) && effect.buildingFilter != null && !_elements.ContainsKey(effect.buildingFilter))
				{
					_elements[effect.buildingFilter] = GameData.instance.GetAssets<Building>().Where(b => FilterBuilding(effect.buildingFilter, b)).Cast<object>().ToList();
				}
				if (NeedsRecipes(effect.type) && effect.recipeFilter != null && !_elements.ContainsKey(effect.recipeFilter))
				{
					_elements[effect.recipeFilter] = GameData.instance.GetAssets<Recipe>().Where(r => FilterRecipe(effect.recipeFilter, r)).Cast<object>().ToList();
				}
			}
		}

		private static bool FilterBuilding(WorldEventBuildingFilter filter, Building building)
		{
			// Exclusion wins over every inclusion: a building in both fromBuildings and
			// exceptBuildings is left out.
			if (Utils.ArrayContains(filter.exceptBuildings, building))
			{
				return false;
			}
			return filter.fromAll || Utils.ArrayContains(filter.fromBuildings, building) || (filter.fromTags != null && building.HasAnyTag(filter.fromTags));
		}

		private static bool FilterRecipe(WorldEventRecipeFilter filter, Recipe recipe)
		{
			// A recipe also matches when any result's product is listed or carries a listed tag;
			// recipes have no exclusion list.
			if (filter.fromAll || Utils.ArrayContains(filter.fromRecipes, recipe))
			{
				return true;
			}
			foreach (Product result in recipe.result)
			{
				if (Utils.ArrayContains(filter.resultProducts, result.definition) || (filter.resultProductsTags != null && result.definition.HasAnyTag(filter.resultProductsTags)))
				{
					return true;
				}
			}
			return false;
		}
	}
}
