using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A round area of a region, around a centre tile, in which an AI player builds. Placements
	/// searched with it as decorator try its tiles first, nearest the centre first.
	/// </summary>
	public class RegionZone : IPlacementFinderDecorator
	{
		/// <summary>
		/// Prefabs no place was found for; they are not searched again until the cache is cleared.
		/// </summary>
		private readonly HashSet<Building> _cantBuild = new HashSet<Building>();

		public RegionZone(AiPlayer player, Region region, int center, int radius)
		{
			this.player = player;
			this.region = region;
			this.center = center;
			this.radius = radius;
		}

		public AiPlayer player { get; }
		public Region region { get; }
		public int center { get; }
		public int radius { get; }

		/// <summary>
		/// The player's warehouses in the zone, in the order they were built.
		/// </summary>
		public List<Warehouse> warehouses
		{
			get
			{
				var result = new List<Warehouse>();
				foreach (Building building in player.buildings)
				{
					Warehouse warehouse = building.GetComponent<Warehouse>();
					if (warehouse != null && Contains(building))
					{
						result.Add(warehouse);
					}
				}
				return result;
			}
		}

		public Warehouse lastWarehouse
		{
			get
			{
				List<Warehouse> all = warehouses;
				return all.Count > 0 ? all[all.Count - 1] : null;
			}
		}

		/// <summary>
		/// The player's recipe users in the zone that have a recipe set.
		/// </summary>
		public List<RecipeUser> producers
		{
			get
			{
				var result = new List<RecipeUser>();
				foreach (RecipeUser recipeUser in player.buildings.recipeUsers)
				{
					if (recipeUser.currentRecipe != null && Contains(recipeUser.building))
					{
						result.Add(recipeUser);
					}
				}
				return result;
			}
		}

		public bool Contains(int tile)
		{
			return region.ContainsTile(tile) && Tile.DistanceSq(tile, center) <= radius * radius;
		}

		public bool Contains(Building building)
		{
			return Contains(building.tile);
		}

		public float GetDailyProduction(ProductDefinition product)
		{
			float amount = 0f;
			foreach (RecipeUser producer in producers)
			{
				amount += GetDailyAmount(producer.currentRecipe.result, producer.currentRecipe, product);
			}
			return amount;
		}

		public float GetDailyConsumption(ProductDefinition product)
		{
			float amount = 0f;
			foreach (RecipeUser producer in producers)
			{
				amount += GetDailyAmount(producer.currentRecipe.ingredients, producer.currentRecipe, product);
			}
			return amount;
		}

		public float GetDailyNetProduction(ProductDefinition product)
		{
			return GetDailyProduction(product) - GetDailyConsumption(product);
		}

		/// <summary>
		/// Whether a place for the prefab is found within the zone.
		/// </summary>
		public bool CanBuild(Building prefab)
		{
			if (_cantBuild.Contains(prefab))
			{
				return false;
			}

			var context = new PlacementContext
			{
				owner = player,
				region = region,
				zone = this
			};
			Placement placement;
			if (player.buildingQueue.TryFindPlacement(prefab, context, new List<IPlacementFinderDecorator> { this }, out placement))
			{
				bool inZone = Contains(placement.tile);
				placement.Dispose();
				if (inZone)
				{
					return true;
				}
			}

			_cantBuild.Add(prefab);
			return false;
		}

		/// <summary>
		/// Finds a building of the origin prefab in the zone, within range of the warehouse, that
		/// still has room for modules.
		/// </summary>
		public bool CanBuildModule(Building origin, Warehouse warehouse, out ModuleOwner moduleOwner)
		{
			foreach (Building building in player.buildings.Filter(origin))
			{
				ModuleOwner owner = building.moduleOwner;
				if (owner != null && owner.canBuildModules && Contains(building) &&
				    (warehouse == null || warehouse.IsWithinRange(building.tile)))
				{
					moduleOwner = owner;
					return true;
				}
			}
			moduleOwner = null;
			return false;
		}

		public void ClearCantBuildCache()
		{
			_cantBuild.Clear();
		}

		public void GetSuggestedTiles(Building prefab, PlacementContext context, IActor owner, List<int> suggestedTiles)
		{
			var tiles = new List<int>();
			foreach (int tile in region.tiles)
			{
				if (Contains(tile))
				{
					tiles.Add(tile);
				}
			}
			tiles.Sort((a, b) => Tile.DistanceSq(a, center).CompareTo(Tile.DistanceSq(b, center)));
			suggestedTiles.AddRange(tiles);
		}

		private static float GetDailyAmount(ProductList products, Recipe recipe, ProductDefinition product)
		{
			int amount = 0;
			foreach (Product entry in products)
			{
				if (entry.definition == product)
				{
					amount += entry.amount;
				}
			}
			return recipe.gameDays > 0f ? amount / recipe.gameDays : 0f;
		}
	}
}
