using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A recipe user's link to the warehouse that stores for it. At each day's end a linked
	/// building moves what its recipe makes into the warehouse and takes what the recipe needs from
	/// it, once for each of its cycles; the owner is the putter. A linked building is no source for
	/// the depots, an unlinked one is left to them.
	/// </summary>
	public class WarehouseClient : BuildingBehaviour, IWarehouseClient
	{
		public Warehouse warehouse { get; set; }

		public int cycles { get; set; }

		public bool canUseProductDistributor => warehouse == null;

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += Exchange;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= Exchange;
			}
		}

		private void Exchange(GameDate today)
		{
			Recipe recipe = building.recipeUser?.currentRecipe;
			if (warehouse == null || recipe == null)
			{
				return;
			}
			for (int cycle = 0; cycle < cycles; cycle++)
			{
				foreach (Product result in recipe.result)
				{
					Move(result.definition, storage, warehouse.storage);
				}
				foreach (Product ingredient in recipe.ingredients)
				{
					Move(ingredient.definition, warehouse.storage, storage);
				}
			}
		}

		private void Move(ProductDefinition product, IProductStorage from, IProductStorage to)
		{
			int amount = Mathf.Min(from.Count(product), to.FreeSpace(product));
			if (amount > 0)
			{
				to.Put(product, from.Pull(product, amount, building.buildingOwner), building.buildingOwner);
			}
		}
	}
}
