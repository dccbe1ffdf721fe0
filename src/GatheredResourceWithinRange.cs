/*
 * Supplies the resource-range check with the prefab's own initial recipe and its module owner's
 * radius.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Gathered Resource Within Range", menuName = "Rise of Industry/Restrictions/Gathered Resource Within Range")]
	public class GatheredResourceWithinRange : ResourceWithinRange
	{
		protected override Recipe GetRecipe(Building prefab, ModuleOwner moduleOwnerPrefab)
		{
			return prefab.recipeUser.initialRecipe;
		}

		protected override float GetValidationRange(Building prefab, ModuleOwner moduleOwnerPrefab)
		{
			return prefab.moduleOwner.radius;
		}
	}
}
