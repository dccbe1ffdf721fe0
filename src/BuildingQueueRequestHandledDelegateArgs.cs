/*
 * Immutable outcome handed to BuildingQueueRequestHandledDelegate. It can only be made through
 * Success, which fills every property, or through Failure.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Outcome of a building queue request; on failure only prefab and context are set.
	/// </summary>
	public class BuildingQueueRequestHandledDelegateArgs
	{
		public BuildingQueueRequestState state { get; private set; }

		public Building prefab { get; private set; }

		public Building building { get; private set; }

		/// <summary>
		/// -1 marks no tile, which is what a failed request reports.
		/// </summary>
		public int tile { get; private set; } = -1;

		public Direction rotation { get; private set; }

		public List<Path> paths { get; private set; }

		public PlacementContext context { get; private set; }

		public static BuildingQueueRequestHandledDelegateArgs Success(Building prefab, Building building, int tile, Direction rotation, List<Path> paths, PlacementContext context)
		{
			return new BuildingQueueRequestHandledDelegateArgs
			{
				state = BuildingQueueRequestState.SUCCESS,
				prefab = prefab,
				building = building,
				tile = tile,
				rotation = rotation,
				paths = paths,
				context = context
			};
		}

		/// <summary>
		/// Building and paths stay null and rotation keeps its default value, so handlers must
		/// check state before reading them.
		/// </summary>
		public static BuildingQueueRequestHandledDelegateArgs Failure(Building prefab, PlacementContext context)
		{
			return new BuildingQueueRequestHandledDelegateArgs
			{
				state = BuildingQueueRequestState.FAILED,
				prefab = prefab,
				context = context
			};
		}
	}
}
