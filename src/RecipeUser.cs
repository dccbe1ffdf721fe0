using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A building that makes products by a recipe. At the end of each day it works on the
	/// current recipe; after the recipe's days it takes the ingredients from the building's
	/// storage and puts the results there, and remembers what it made on which day. It waits while
	/// the storage has no room for the results. A recipe the
	/// owner has not unlocked does not run; a harvester's recipe needs a node of its first result in
	/// range and mines the results from it.
	/// </summary>
	[SavegameEntityComponent]
	public class RecipeUser : BuildingBehaviour, IDiscoverable, IQueryInfoProvider
	{
		public Recipe[] availableRecipes = new Recipe[0];

		public Recipe initialRecipe;

		[SavegameSerialized]
		private Recipe _currentRecipe;

		[SavegameSerialized]
		private float _progressDays;

		private readonly List<KeyValuePair<GameDate, Product>> _produced = new List<KeyValuePair<GameDate, Product>>();

		public Recipe currentRecipe
		{
			get
			{
				return this._currentRecipe;
			}
			set
			{
				if (this._currentRecipe == value)
				{
					return;
				}
				this._currentRecipe = value;
				this._progressDays = 0f;
			}
		}

		private void Awake()
		{
			if (this._currentRecipe == null)
			{
				this._currentRecipe = this.initialRecipe;
			}
		}

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += this.OnDayEnd;
		}

		private void OnDestroy()
		{
			TimeManager timeManager = ManagerBehaviour<TimeManager>.instance;
			if (timeManager != null)
			{
				timeManager.onDayEnd -= this.OnDayEnd;
			}
		}

		private void OnDayEnd(GameDate today)
		{
			Recipe recipe = this._currentRecipe;
			IProductStorage productStorage = base.storage;
			IActor owner = base.building.buildingOwner;
			Harvester harvester = base.building.harvester;
			bool canWork = recipe != null && productStorage != null && base.building.IsStateFlagSet(BuildingStateFlags.UserEnabled) && this.HasIngredients(productStorage, recipe) && this.HasRoomForResults(productStorage, recipe)
				&& (owner?.techTree == null || owner.techTree.IsRecipeUnlocked(recipe)) && (!harvester || harvester.HasResource(recipe.firstResult));
			base.building.SetStateFlag(BuildingStateFlags.CanWork, canWork);
			base.building.SetStateFlag(BuildingStateFlags.IsWorking, canWork);
			if (!canWork)
			{
				return;
			}
			this._progressDays += 1f;
			if (this._progressDays < recipe.gameDays * (owner?.modifiers.GetRecipeDurationModifier(recipe, base.building.region) ?? 1f))
			{
				return;
			}
			this._progressDays = 0f;
			foreach (Product ingredient in recipe.ingredients)
			{
				productStorage.Pull(ingredient.definition, ingredient.amount, owner);
			}
			foreach (Product result in recipe.result)
			{
				if (harvester)
				{
					harvester.Harvest(result.amount);
				}
				int put = productStorage.Put(result.definition, result.amount, owner);
				if (put > 0)
				{
					this._produced.Add(new KeyValuePair<GameDate, Product>(today, Product.Create(result.definition, put)));
				}
			}
		}

		private bool HasIngredients(IProductStorage productStorage, Recipe recipe)
		{
			foreach (Product ingredient in recipe.ingredients)
			{
				if (productStorage.Count(ingredient.definition) < ingredient.amount)
				{
					return false;
				}
			}
			return true;
		}

		private bool HasRoomForResults(IProductStorage productStorage, Recipe recipe)
		{
			foreach (Product result in recipe.result)
			{
				if (productStorage.FreeSpace(result.definition) < result.amount)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The query tool shows the recipe and the days worked on it.
		/// </summary>
		public void CollectParameters(List<IQueryParameter> parameters)
		{
			parameters.Add(new QueryParameter { name = "Recipe", valueGetter = context => this._currentRecipe ? this._currentRecipe.Title + " (" + this._progressDays + "/" + this._currentRecipe.gameDays + " days)" : "None" });
		}

		/// <summary>
		/// Amount of the product made between the two days, both included.
		/// </summary>
		public int GetProducedInRange(ProductDefinition product, GameDate from, GameDate to)
		{
			int amount = 0;
			foreach (KeyValuePair<GameDate, Product> entry in this._produced)
			{
				if (entry.Value.definition == product && entry.Key >= from && entry.Key <= to)
				{
					amount += entry.Value.amount;
				}
			}
			return amount;
		}
	}
}
