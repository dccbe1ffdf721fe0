/*
 * Allows placement only on a tile that is not blocked by a building and holds a resource node
 * whose prefab is the configured resource.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Is On Resource", menuName = "Rise of Industry/Restrictions/Is On Resource")]
	public class IsOnResourceRestriction : BuildingPlacementRestriction
	{
		[GameDataObjectProperty(typeof(ResourceNode))]
		public ResourceNode resource;

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			if (ManagerBehaviour<World>.instance.block.IsBlocked(tile, BlockReason.Building))
			{
				return false;
			}
			// A tile with no node gives null, which rejects the placement.
			ResourceNode resourceNode = World.ResourceNodes.resourceNodes[tile];
			return resourceNode != null && resourceNode.prefab == resource;
		}
	}
}
