using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor {

	[TaskName("Build")]
	public class BuildAction : AiPlayerAction {

		public SharedBuilding whatToBuild;
		public SharedBuilding moduleOwner;
		public SharedRegionZone whereToBuild;

		public SharedBuilding result;
		public SharedRegionZone resultZone;

		private bool _requested;
		private BuildingQueueRequestHandledDelegateArgs _handled;

		/// <summary>
		/// Queues the building in the zone, as a module of the module owner when there is one, with
		/// roads from its entrances to the region's centre, and runs until the queue has handled the
		/// request; succeeds with the new building.
		/// </summary>
		protected override TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state) {
			if (!_requested) {
				_requested = true;
				_handled = null;
				result.Value = null;
				resultZone.Value = whereToBuild.Value;
				var context = new PlacementContext {
					owner = state.player,
					region = whereToBuild.Value.region,
					zone = whereToBuild.Value,
					hub = moduleOwner.Value,
					connectionsTarget = whereToBuild.Value.region.center
				};
				state.player.buildingQueue.RequestBuilding(whatToBuild.Value, context, args => _handled = args);
			}
			if (_handled == null) {
				return TaskStatus.Running;
			}

			_requested = false;
			result.Value = _handled.building;
			return result.Value != null ? TaskStatus.Success : TaskStatus.Failure;
		}
	}

}
