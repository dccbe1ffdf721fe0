/*
 * Allows placement only on water tiles connected to the water body at one of the hub's connection
 * tiles for the named water network.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "In Owner Water Body", menuName = "Rise of Industry/Restrictions/In Owner Water Body")]
	public class InOwnerWaterBodyRestriction : BuildingPlacementRestriction
	{
		[NonLocalizedField]
		public string waterNetwokName = "Water";

		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, System.Collections.Generic.List<int> affectedTiles)
		{
			// The hub comes from the placement context.
			int anyConnectionTile = context.hub.topology.GetAnyConnectionTile(waterNetwokName, true);
			return World.Water.waterBodies.AreWaterTilesConnected(tile, anyConnectionTile);
		}
	}
}
