/*
 * Keeps a list of RecipeUser components taken from buildings so that one actor's output of a
 * product over a date range can be summed. RegisterAllBuildings rebuilds the list from the
 * building manager, AddBuilding and RemoveBuilding keep it in step as buildings change, and
 * GetProductionInRange adds up each listed component's own count for the given owner.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	public class ScenarioTrackerRecipeUsers
	{
		public void RegisterAllBuildings()
		{
			this.allRecipeUsers.Clear();
			ManagerBehaviour<BuildingManager>.instance.buildingsList.ForEach(new Action<Building>(this.AddBuilding));
		}

		public void AddBuilding(Building building)
		{
			RecipeUser recipeUser = building.GetComponent<RecipeUser>();
			// Buildings without a RecipeUser are ignored, and the duplicate check below stops a
			// building that is added twice from being counted twice.
			if (!recipeUser)
			{
				return;
			}
			if (this.allRecipeUsers.Contains(recipeUser))
			{
				return;
			}
			this.allRecipeUsers.Add(recipeUser);
		}

		public void RemoveBuilding(Building building)
		{
			RecipeUser recipeUser = building.GetComponent<RecipeUser>();
			if (!recipeUser)
			{
				return;
			}
			this.allRecipeUsers.Remove(recipeUser);
		}

		public void Clear()
		{
			this.allRecipeUsers.Clear();
		}

		public int GetProductionInRange(ProductDefinition productDefinition, IActor actor, GameDate from, GameDate to)
		{
			int produced = 0;
			foreach (RecipeUser recipeUser in this.allRecipeUsers)
			{
				if (recipeUser.building.GetOwner() == actor)
				{
					produced += recipeUser.GetProducedInRange(productDefinition, from, to);
				}
			}
			return produced;
		}

		private readonly List<RecipeUser> allRecipeUsers = new List<RecipeUser>();
	}
}
