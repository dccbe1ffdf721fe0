using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Suggests tiles a placement search should try for a building.
	/// </summary>
	public interface IPlacementFinderDecorator
	{
		void GetSuggestedTiles(Building prefab, PlacementContext context, IActor owner, List<int> suggestedTiles);
	}
}
