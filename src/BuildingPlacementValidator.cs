using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Checks a placement of its building against the building's restrictions; the error of the
	/// first failing one is kept for GetValidationError.
	/// </summary>
	public class BuildingPlacementValidator : BuildingBehaviour
	{
		public BuildingPlacementRestriction[] restrictions = new BuildingPlacementRestriction[0];

		private string _validationError;

		public override bool removeOnPreview
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// affectedTiles are the footprint at tile; a footprint reaching off the map fails.
		/// </summary>
		public bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles)
		{
			this._validationError = null;
			if (!Tile.IsValid(tile) || affectedTiles.Count < prefab.topology.area)
			{
				return false;
			}
			foreach (BuildingPlacementRestriction restriction in this.restrictions)
			{
				if (!restriction.ValidatePlacement(prefab, owner, context, tile, rotation, affectedTiles))
				{
					this._validationError = restriction.GetValidationError();
					return false;
				}
			}
			return true;
		}

		public string GetValidationError()
		{
			return this._validationError;
		}
	}
}
