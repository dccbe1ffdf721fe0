/*
 * For the local player, defers the placement decision to the tutorial manager's tile and rotation
 * check; other owners are never restricted.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "Tutorial Placement", menuName = "Rise of Industry/Restrictions/Tutorial Placement")]
	public class TutorialPlacementRestriction : BuildingPlacementRestriction
	{
		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, System.Collections.Generic.List<int> affectedTiles)
		{
			if (owner != Player.localPlayer)
			{
				return true;
			}
			return ManagerBehaviour<TutorialManager>.instance.CanBuildAt(tile, rotation);
		}
	}
}
