using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Allows a harvester only where at least one node of the configured resource, within the
	/// harvester's radius of the tile, can be harvested and is not reserved.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Restrictions/Harvester Close To Resource")]
	public class HarvesterCloseToResource : BuildingPlacementRestriction
	{
		[GameDataObjectProperty(typeof(ResourceNode))]
		public ResourceNode resource;

		private Func<ResourceNode, bool> _validateResourceDelegate;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			if (_validateResourceDelegate == null)
			{
				// The method-group delegate is created once and cached, so later placement checks
				// do not allocate a new one.
				_validateResourceDelegate = ValidateResource;
			}
			return ResourceNode.All.Any(tile, prefab.harvester.radius, _validateResourceDelegate);
		}

		public override string GetValidationError()
		{
			// The message is returned unformatted.
			return validationError;
		}

		private bool ValidateResource(ResourceNode resourceToValidate)
		{
			// The node's prefab must be the configured resource.
			return resource == resourceToValidate.prefab && resourceToValidate.canBeHarvested && !resourceToValidate.reserved;
		}
	}
}
