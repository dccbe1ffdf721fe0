using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Technology that allows using recipes.
	/// </summary>
	public class TechTreeRecipeUnlock : TechTreeUnlock
	{
		[GameDataObjectProperty(typeof(Recipe))]
		public List<Recipe> recipes = new List<Recipe>();
	}
}
