/*
 * Base check that requires a harvestable resource node within range of the tile. Subclasses supply
 * the recipe and the range. The recipe is stored in _recipe during ValidatePlacement and is read
 * later by the node predicate and by GetValidationError.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	public abstract class ResourceWithinRange : BuildingPlacementRestriction
	{
		/// <summary>
		/// Set on every ValidatePlacement call; it must be set before harvestedResource or
		/// ValidateResource is used.
		/// </summary>
		protected Recipe _recipe;

		private System.Func<ResourceNode, bool> _validateResourceDelegate;

		/// <summary>
		/// The harvested product is the first result entry of the current recipe.
		/// </summary>
		protected ProductDefinition harvestedResource => _recipe.result.entries[0].definition;

		protected abstract Recipe GetRecipe(Building prefab, ModuleOwner moduleOwnerPrefab);

		protected abstract float GetValidationRange(Building prefab, ModuleOwner moduleOwnerPrefab);

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			ModuleOwner moduleOwnerPrefab = null;
			// A placed hub is preferred over a hub prefab when both are present; with neither,
			// subclasses receive null.
			if (context.hub != null)
			{
				moduleOwnerPrefab = context.hub.prefab.moduleOwner;
			}
			else if (context.hubPrefab != null)
			{
				moduleOwnerPrefab = context.hubPrefab.moduleOwner;
			}
			// A recipe given in the context overrides the subclass's recipe.
			_recipe = context.recipe;
			if (_recipe == null)
			{
				_recipe = GetRecipe(prefab, moduleOwnerPrefab);
			}
			if (_validateResourceDelegate == null)
			{
				_validateResourceDelegate = ValidateResource;
			}
			return ResourceNode.All.Any(tile, GetValidationRange(prefab, moduleOwnerPrefab), _validateResourceDelegate);
		}

		public override string GetValidationError()
		{
			try
			{
				return string.Format(validationError, harvestedResource.productName);
			}
			catch
			{
				return base.GetValidationError();
			}
		}

		private bool ValidateResource(ResourceNode resource)
		{
			// A node matches only if its water-spawn ability equals the recipe's water-harvester
			// flag, its product is the harvested product, and it is harvestable and unreserved.
			return _recipe.usedByWaterResourceHarvester == resource.generation.canSpawnOnWater && harvestedResource == resource.resourceProduct && resource.canBeHarvested && !resource.reserved;
		}
	}
}
