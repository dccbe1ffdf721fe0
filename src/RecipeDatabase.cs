using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Looks up, from the game data, the recipes that make a product and the buildings that run
	/// them; it also gives each recipe its tier in the production chain.
	/// </summary>
	public class RecipeDatabase
	{
		private static RecipeDatabase _instance;

		private readonly GameData _gameData;
		private readonly int _assetCount;
		private readonly Dictionary<ProductDefinition, List<Recipe>> _recipes = new Dictionary<ProductDefinition, List<Recipe>>();
		private readonly Dictionary<ProductDefinition, List<Building>> _origins = new Dictionary<ProductDefinition, List<Building>>();
		private readonly List<Recipe> _noRecipes = new List<Recipe>();
		private readonly List<Building> _noOrigins = new List<Building>();

		/// <summary>
		/// Built on first use and again whenever game data has been loaded since.
		/// </summary>
		public static RecipeDatabase instance
		{
			get
			{
				if (_instance == null || _instance._gameData != GameData.instance || _instance._assetCount != GameData.instance.assets.Count)
				{
					_instance = new RecipeDatabase(GameData.instance);
				}

				return _instance;
			}
		}

		private RecipeDatabase(GameData gameData)
		{
			_gameData = gameData;
			_assetCount = gameData.assets.Count;

			foreach (Recipe recipe in gameData.GetAssetsRO(typeof(Recipe)))
			{
				foreach (var result in recipe.result.entries)
				{
					GetOrAdd(_recipes, result.definition).Add(recipe);
				}
			}

			List<Building> buildings = gameData.GetAssets<Building>();
			foreach (Building building in buildings)
			{
				if (!building.recipeUser)
				{
					continue;
				}

				foreach (Recipe recipe in building.recipeUser.availableRecipes)
				{
					foreach (var result in recipe.result.entries)
					{
						List<Building> origins = GetOrAdd(_origins, result.definition);
						if (!origins.Contains(building))
						{
							origins.Add(building);
						}
					}
				}
			}
			ListPool<Building>.Return(buildings);

			var tiers = new Dictionary<Recipe, int>();
			foreach (List<Recipe> recipes in _recipes.Values)
			{
				foreach (Recipe recipe in recipes)
				{
					recipe.tier = ComputeTier(recipe, tiers, new HashSet<Recipe>());
				}
			}
		}

		public ReadOnlyList<Recipe> GetRecipes(ProductDefinition product)
		{
			List<Recipe> recipes;
			return new ReadOnlyList<Recipe>(_recipes.TryGetValue(product, out recipes) ? recipes : _noRecipes);
		}

		public ReadOnlyList<Building> GetOriginsOfProduct(ProductDefinition product)
		{
			List<Building> origins;
			return new ReadOnlyList<Building>(_origins.TryGetValue(product, out origins) ? origins : _noOrigins);
		}

		/// <summary>
		/// A recipe from raw products is tier 0; otherwise it is one above its highest ingredient,
		/// each ingredient counted by its first recipe.
		/// </summary>
		private int ComputeTier(Recipe recipe, Dictionary<Recipe, int> tiers, HashSet<Recipe> visiting)
		{
			int tier;
			if (tiers.TryGetValue(recipe, out tier))
			{
				return tier;
			}

			visiting.Add(recipe);
			tier = 0;
			foreach (var ingredient in recipe.ingredients.entries)
			{
				List<Recipe> ingredientRecipes;
				if (_recipes.TryGetValue(ingredient.definition, out ingredientRecipes) && !visiting.Contains(ingredientRecipes[0]))
				{
					tier = System.Math.Max(tier, ComputeTier(ingredientRecipes[0], tiers, visiting) + 1);
				}
			}
			visiting.Remove(recipe);

			tiers[recipe] = tier;
			return tier;
		}

		private static List<T> GetOrAdd<T>(Dictionary<ProductDefinition, List<T>> dictionary, ProductDefinition product)
		{
			List<T> list;
			if (!dictionary.TryGetValue(product, out list))
			{
				list = new List<T>();
				dictionary.Add(product, list);
			}

			return list;
		}
	}
}
