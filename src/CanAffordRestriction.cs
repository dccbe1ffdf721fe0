using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Requires the owner to pay the building's cost for it on that tile without going into debt.
	/// </summary>
	public class CanAffordRestriction : BuildingPlacementRestriction
	{
		public override bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			// A placement without an owner (e.g. by the world) costs nobody anything.
			if (owner == null || owner.money == null)
			{
				return true;
			}

			return owner.money.CanPayWithoutGoingNegative(prefab.GetCostForActor(owner, tile));
		}
	}
}
