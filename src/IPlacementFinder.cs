using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Searches sites for a building; results are taken one by one with TryGetResult.
	/// </summary>
	public interface IPlacementFinder
	{
		PlacementFinderState state { get; }

		void FindPlacement(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators = null);

		bool HasResult();

		bool TryGetResult(Building prefab, PlacementContext context, out Placement placement);

		void Dispose(Placement placement);

		void Stop();
	}
}
