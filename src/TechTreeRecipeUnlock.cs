using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Technology that allows using recipes.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Tech Tree/Recipe Unlock")]
	public class TechTreeRecipeUnlock : TechTreeUnlock
	{
		[GameDataObjectProperty(typeof(Recipe))]
		public List<Recipe> recipes = new List<Recipe>();
	}
}
