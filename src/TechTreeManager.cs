using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Knows which technology unlocks each building and recipe, looked up from the game data on first
	/// use; it counts as initialized once the world is ready.
	/// </summary>
	[SavegameManagerObject]
	public class TechTreeManager : ManagerBehaviour<TechTreeManager>, IWorldReadyListener
	{
		[SavegameSerialized] private bool _isEnabled;
		private bool _lookupsBuilt;
		private readonly Dictionary<Building, TechTreeBuildingUnlock> _buildingUnlocks = new Dictionary<Building, TechTreeBuildingUnlock>();
		private readonly Dictionary<Recipe, List<TechTreeRecipeUnlock>> _recipeUnlocks = new Dictionary<Recipe, List<TechTreeRecipeUnlock>>();

		/// <summary>
		/// Off when the game is played without the tech tree.
		/// </summary>
		public bool isEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		/// <summary>
		/// The bill category of research payments.
		/// </summary>
		[GameDataObjectProperty(typeof(MoneyBillCategory))]
		public MoneyBillCategory researchCategory;

		public bool isInitialized { get; private set; }

		public event Action<TechTreeManager, bool> initialized;

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			BuildLookups();
			isInitialized = true;
			initialized?.Invoke(this, isLoadedFromSavegame);
		}

		private void BuildLookups()
		{
			_lookupsBuilt = true;
			_buildingUnlocks.Clear();
			_recipeUnlocks.Clear();

			foreach (TechTreeUnlock unlock in GameData.instance.GetAssetsRO(typeof(TechTreeUnlock)))
			{
				if (unlock is TechTreeBuildingUnlock buildingUnlock && buildingUnlock.building)
				{
					_buildingUnlocks[buildingUnlock.building] = buildingUnlock;
				}
				else if (unlock is TechTreeRecipeUnlock recipeUnlock)
				{
					foreach (Recipe recipe in recipeUnlock.recipes)
					{
						List<TechTreeRecipeUnlock> list;
						if (!_recipeUnlocks.TryGetValue(recipe, out list))
						{
							list = new List<TechTreeRecipeUnlock>();
							_recipeUnlocks.Add(recipe, list);
						}

						list.Add(recipeUnlock);
					}
				}
			}
		}

		/// <summary>
		/// Null when no technology unlocks the building.
		/// </summary>
		public TechTreeBuildingUnlock GetUnlockForBuilding(Building prefab)
		{
			if (!_lookupsBuilt)
			{
				BuildLookups();
			}

			TechTreeBuildingUnlock unlock;
			_buildingUnlocks.TryGetValue(prefab, out unlock);
			return unlock;
		}

		/// <summary>
		/// Empty when no technology unlocks the recipe.
		/// </summary>
		public ReadOnlyList<TechTreeRecipeUnlock> GetUnlocksForRecipe(Recipe recipe)
		{
			if (!_lookupsBuilt)
			{
				BuildLookups();
			}

			List<TechTreeRecipeUnlock> list;
			if (!_recipeUnlocks.TryGetValue(recipe, out list))
			{
				list = new List<TechTreeRecipeUnlock>();
			}

			return new ReadOnlyList<TechTreeRecipeUnlock>(list);
		}
	}
}
