using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One rule a building's placement must pass, e.g. a permit or a distance.
	/// </summary>
	public abstract class BuildingPlacementRestriction : ScriptableObject
	{
		[TextArea]
		public string validationError;

		public abstract bool ValidatePlacement(Building prefab, IActor owner, PlacementContext context, int tile, Direction rotation, List<int> affectedTiles);

		public virtual string GetValidationError()
		{
			return this.validationError;
		}
	}
}
