/*
 * Supplies the resource-range check with the hub building's initial recipe, taken from the hub's
 * module owner, and uses the prefab's harvester radius as the range.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Harvested Resource Within Range", menuName = "Rise of Industry/Restrictions/Harvested Resource Within Range")]
	public class HarvestedResourceWithinRange : ResourceWithinRange
	{
		protected override Recipe GetRecipe(Building prefab, ModuleOwner moduleOwnerPrefab)
		{
			return moduleOwnerPrefab.building.recipeUser.initialRecipe;
		}

		protected override float GetValidationRange(Building prefab, ModuleOwner moduleOwnerPrefab)
		{
			return prefab.harvester.radius;
		}
	}
}
