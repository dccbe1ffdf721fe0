/*
 * Keeps DisplayedRecipes filled with every Recipe asset, rebuilding it on enable and on each
 * category selection. A chosen recipe is forwarded to OnRecipeSelected, which may be unset.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	public class UIRecipeHelper : MonoBehaviour
	{
		public List<DataCategory> Categories = new List<DataCategory>();
		public List<Recipe> DisplayedRecipes = new List<Recipe>();

		public Action<Recipe> OnRecipeSelected;

		private void OnEnable()
		{
			AddAll();
		}

		public void SelectedCategory(DataCategory category)
		{
			AddAll();
		}

		public void SelectedRecipe(Recipe recipe)
		{
			OnRecipeSelected?.Invoke(recipe);
		}

		private void AddAll()
		{
			// Cleared first so that repeated calls do not duplicate entries.
			DisplayedRecipes.Clear();
			foreach (var item in GameData.instance.GetAssetsRO(typeof(Recipe)))
			{
				DisplayedRecipes.Add(item as Recipe);
			}
		}
	}
}
