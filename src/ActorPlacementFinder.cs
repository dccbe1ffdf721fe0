/*
 * Wraps two instances cloned from the placementFinder asset. The primary runs the asynchronous
 * searches that ActorBuildingQueue starts and polls. The secondary serves the blocking
 * TryFindPlacement calls, so a blocking query runs separately from any search in progress. Both
 * are created in OnWorldBecameReady, and before that initialized is false.
 */
using System.Collections.Generic;
using UnityEngine.Jobs;
using UnityEngine;

namespace BelnoTor
{
	public class ActorPlacementFinder : ActorComponent, IPlacementFinder
	{
		public PlacementFinder placementFinder;

		private PlacementFinder _placementFinderInstance;
		private PlacementFinder _secondaryFinder;

		public PlacementFinderState state => _placementFinderInstance.state;

        /// <summary>
        /// Uses Unity's bool conversion of the instance, so it is false until OnWorldBecameReady
        /// has created it.
        /// </summary>
        public bool initialized => _placementFinderInstance;

        public void FindPlacement(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators = default(List<IPlacementFinderDecorator>)) => 
            _placementFinderInstance.FindPlacement(prefab, context, decorators);

        public bool TryFindPlacement(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators, out Placement placement) {
	        placement = null;

	        _secondaryFinder.FindPlacement(prefab, context, decorators);
	        // Spins on the calling thread, polling for a result while the secondary search runs.
	        // Once it has a result, it still waits for STOPPED_FINISHED so the finder is idle
	        // before the next call.
	        while (_secondaryFinder.state == PlacementFinderState.SEARCHING) {
		        if (_secondaryFinder.TryGetResult(prefab, context, out placement)) {
			        while (_secondaryFinder.state != PlacementFinderState.STOPPED_FINISHED) {
				        //NOP
			        }

			        return true;
		        }
	        }

	        // If the search ended without a result, waits for the finder to finish and returns
	        // false.
	        while (_secondaryFinder.state != PlacementFinderState.STOPPED_FINISHED) { }
	        return false;
        }

        public bool TryFindPlacement(Building prefab, PlacementContext context, out Placement placement) => 
	        TryFindPlacement(prefab, context, null, out placement);

        public bool HasResult() => _placementFinderInstance.HasResult();

        public bool TryGetResult(Building prefab, PlacementContext context, out Placement placement) => 
            _placementFinderInstance.TryGetResult(prefab, context, out placement);

        public void Dispose(Placement placement) => 
            _placementFinderInstance.Dispose(placement);

        public void Stop() {
	        _placementFinderInstance.Stop();
	        _secondaryFinder.Stop();
        }

        public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
            base.OnWorldBecameReady(isLoadedFromSavegame);
			_placementFinderInstance = Instantiate(placementFinder);
			_placementFinderInstance.Initialize(actor, actor.sharedPathfinder);

            _secondaryFinder = Instantiate(placementFinder);
            _secondaryFinder.Initialize(actor, actor.sharedPathfinder);
		}
	}
}
