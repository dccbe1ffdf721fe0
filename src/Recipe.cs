/*
 * A recipe asset that turns an ingredients list into a result list over a number of game days. On
 * load, an optional formula replaces the serialized day count. The load listener order here is 1,
 * so it runs ahead of listeners registered with 2, such as ProductDefinition. Under the
 * easy-chains difficulty, gameDays returns a second value rounded to whole 15-day steps, while
 * price code keeps the unrounded count. An editor context-menu check walks ingredient chains
 * depth-first to report cycles and products that have no recipe.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    [CreateAssetMenu(fileName = "New Recipe", menuName = "Rise of Industry/Recipe")]
    [SavegameGameDataObject(gameDataType = "recipes")]
    [GameDataLoadedListener(Recipe.INIT_EXECUTION_ORDER)]
    public class Recipe : ScriptableObject, IGameDataLoadedListener
    {
        public const int INIT_EXECUTION_ORDER = 1;

        public const int EASY_CHAINS_DAYS = 15;

        public string Title;

        public SVGImporter.SVGAsset SvgIcon;
        public ProductList ingredients;
        public ProductList result;

        public bool excludeInRecipeGraph;

        [SerializeField]
        [FormerlySerializedAs("gameDays")]
        private float _gameDays;

        /// <summary>
        /// Holds -1 until OnGameDataLoaded or the gameDays setter runs, so under easy chains
        /// gameDays returns -1 before then.
        /// </summary>
        private float _gameDaysEasyChains = -1f;

        public float gameDays
        {
            // Reads the difficulty on every call, so changing easy chains switches the value at
            // once without recomputing anything.
            get { return ManagerBehaviour<GameParametersManager>.instance.difficulty.easyChains ? _gameDaysEasyChains : _gameDays; }
            set
            {
                _gameDays = value;
                _gameDaysEasyChains = GetEasyChainsGameDays(_gameDays);
            }
        }

        /// <summary>
        /// Always returns the unrounded value, whatever the difficulty.
        /// </summary>
        public float gameDaysForPriceCalculation => _gameDays;

        public static float GetEasyChainsGameDays(float gameDays)
        {
            // Rounds to the nearest multiple of 15 with a floor of 15, e.g. 20 days gives
            // 20/15=1.33, which rounds to 1, giving 15; 23 gives 1.53, which rounds to 2, giving
            // 30; 5 gives 0.33, which rounds to 0, and the floor then makes it 15.
            return Mathf.Max(Mathf.RoundToInt(gameDays / EASY_CHAINS_DAYS) * EASY_CHAINS_DAYS, EASY_CHAINS_DAYS);
        }

        public float realTime => gameDays * ManagerBehaviour<TimeManager>.instance.secondsPerDay;

        [GameDataObjectProperty(typeof(Formula))]
        public Formula gameDaysFormula;

        /// <summary>
        /// Indexes entry 0 directly, so it throws if the list has no entries.
        /// </summary>
        public ProductDefinition firstIngredient => ingredients.entries[0].definition;

        public ProductDefinition firstResult => result.entries[0].definition;

        [GameDataObjectProperty(typeof(Building))]
        public Building[] requiredModules;

        [FormerlySerializedAs("waterResources")]
        public bool usedByWaterResourceHarvester;

        public int tier { get; set; }

        public bool IsSuitableModule(Module module)
        {
            // An empty array accepts any module; otherwise only the first required building's
            // prefab is compared.
            return requiredModules.Length == 0 || requiredModules[0] == module.building.prefab;
        }

        public void OnGameDataLoaded()
        {
            // A formula, when assigned, overrides the serialized day count.
            if (gameDaysFormula)
            {
                var args = new RecipeTimeFormulaArguments(this);
                _gameDays = (float)gameDaysFormula.Evaluate(args);
            }

            // Always recomputed, so the easy-chains value follows a formula result as well as the
            // serialized value.
            _gameDaysEasyChains = GetEasyChainsGameDays(_gameDays);
        }

        #region Debug Functions

        [ContextMenu("Detect Ingredients Cycle")]
        void DetectIngredientsCycle()
        {
            DetectIngredientsCycle(this, this, new Dictionary<ProductDefinition, Recipe>());
        }

        /// <summary>
        /// The dictionary holds only the products on the current path, each mapped to the recipe
        /// that used it, and entries are removed on backtracking. A product that appears twice on
        /// one path is a cycle. A return ends only the current level, so callers go on with their
        /// remaining ingredients.
        /// </summary>
        void DetectIngredientsCycle(Recipe originalRecipe, Recipe recipe, Dictionary<ProductDefinition, Recipe> ingredients)
        {
            foreach (var product in recipe.ingredients)
            {
                var definition = product.definition;
                if (ingredients.ContainsKey(definition))
                {
                    Debug.LogError("Detected ingredients cycle in " + originalRecipe.name + ".\n" +
                                   definition.name + " used in " + ingredients[definition].name + " and in " +
                                   recipe.name + " recipes.");
                    return;
                }

                ingredients[definition] = recipe;

                var ingredientRecipe = FindRecipe(definition);
                if (ingredientRecipe == null)
                {
                    Debug.LogError("No recipe for product " + definition.name + ".");
                    return;
                }

                DetectIngredientsCycle(originalRecipe, ingredientRecipe, ingredients);

                ingredients.Remove(definition);
            }
        }

        /// <summary>
        /// Returns the first recipe, in asset order, whose results include the product, or null if
        /// none does.
        /// </summary>
        Recipe FindRecipe(ProductDefinition product)
        {
            var assets = GameData.editorInstance.GetAssetsRO(typeof(Recipe));

            foreach (Recipe recipe in assets)
            {
                foreach (var resultIngredient in recipe.result)
                {
                    if (resultIngredient.definition == product)
                    {
                        return recipe;
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
