using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A building that makes products by a recipe. At the end of each day it works on the
	/// current recipe as much as the building's efficiency (a day at 100%); after the recipe's days it takes the ingredients from the building's
	/// storage and puts the results there, and remembers what it made on which day. It waits while
	/// the storage has no room for the results. A recipe the
	/// owner has not unlocked does not run; a harvester's recipe needs a node of its first result in
	/// range and mines the results from it, and a gatherer hub's runs once for each harvester module
	/// that supplies it.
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
			List<Harvester> harvesters = new List<Harvester>();
			bool canWork = recipe != null && productStorage != null && base.building.IsStateFlagSet(BuildingStateFlags.UserEnabled) && this.HasIngredients(productStorage, recipe) && this.HasRoomForResults(productStorage, recipe)
				&& (owner?.techTree == null || owner.techTree.IsRecipeUnlocked(recipe)) && this.GetHarvesters(recipe, harvesters);
			base.building.SetStateFlag(BuildingStateFlags.CanWork, canWork);
			base.building.SetStateFlag(BuildingStateFlags.IsWorking, canWork);
			if (!canWork)
			{
				return;
			}
			BuildingEfficiency efficiency = base.GetComponent<BuildingEfficiency>();
			this._progressDays += efficiency ? efficiency.efficiency : 1f;
			if (this._progressDays < recipe.gameDays * (owner?.modifiers.GetRecipeDurationModifier(recipe, base.building.region) ?? 1f))
			{
				return;
			}
			this._progressDays = 0f;
			foreach (Harvester harvester in harvesters)
			{
				if (!this.HasIngredients(productStorage, recipe) || !this.HasRoomForResults(productStorage, recipe))
				{
					break;
				}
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
		}

		/// <summary>
		/// Fills in who mines each run of the recipe, and tells whether there is one: a building
		/// without a harvester runs it once (null), a harvester once while its resource is in range,
		/// and a gatherer hub once for each of its harvester modules that has the resource in its own
		/// range and whose transport reaches the hub by road.
		/// </summary>
		private bool GetHarvesters(Recipe recipe, List<Harvester> harvesters)
		{
			if (!base.GetComponent<GathererHub>())
			{
				Harvester own = base.building.harvester;
				if (!own || own.HasResource(recipe.firstResult))
				{
					harvesters.Add(own);
				}
			}
			else
			{
				foreach (Module module in base.building.moduleOwner.modules)
				{
					Harvester harvester = module.building.harvester;
					if (harvester && module.transport.HasPath(base.building.logistics, ConnectivityNetworks.Road) && harvester.HasResource(recipe.firstResult))
					{
						harvesters.Add(harvester);
					}
				}
			}
			return harvesters.Count > 0;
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
			parameters.Add(new QueryParameter { name = "Recipe", valueGetter = context => this._currentRecipe ? this._currentRecipe.Title + " (" + this._progressDays.ToString("0.00") + "/" + this._currentRecipe.gameDays.ToString("0.00") + " days)" : "None" });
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
