/*
 * Runs the actor's building requests one at a time through the actor's ActorPlacementFinder.
 * RequestBuilding only enqueues; Unity's Update then polls the finder. When the finder holds a
 * result, HandleSearchResult creates the building, places its connecting paths and reports
 * success. When a search finishes without success, the request is reported as failed and
 * HandleNextRequest starts the next one. The in-flight request lives in _currentRequestNullable
 * and _lastRequestSucceeded records whether it already succeeded, so the two must change together.
 * OnActorAwake has to run first to find the finder and the decorators passed to every search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BelnoTor {
	public class ActorBuildingQueue : ActorComponent {
		[GameDataObjectProperty(typeof(ConnectivityNetwork))]
		public ConnectivityNetwork network;

		public bool isHandlingAnyRequest => _currentRequestNullable.HasValue;
		/// <summary>
		/// Counts the in-flight request too: two queued plus one being searched gives 3, and
		/// ForceRequests waits for this to reach zero.
		/// </summary>
		public int pendingRequestCount => _requests.Count + (isHandlingAnyRequest ? 1 : 0);

		private Queue<BuildingRequest> _requests = new Queue<BuildingRequest>();
		private List<IPlacementFinderDecorator> _decorators = new List<IPlacementFinderDecorator>();
		private BuildingRequest? _currentRequestNullable;
		private ActorPlacementFinder _placementFinder;

		private bool _lastRequestSucceeded;

		public event BuildingQueueRequestHandledDelegate requestHandled;

		//=============
		// Public API:
		//=============

		public bool TryFindPlacement(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators, out Placement placement) =>
			_placementFinder.TryFindPlacement(prefab, context, decorators, out placement);

		/// <summary>
		/// The TryFindPlacement overloads bypass the queue and block inside the finder until the
		/// search ends.
		/// </summary>
		public bool TryFindPlacement(Building prefab, PlacementContext context, out Placement placement) =>
			_placementFinder.TryFindPlacement(prefab, context, out placement);

		public void RequestBuilding(Building prefab, PlacementContext context, BuildingQueueRequestHandledDelegate callback = null) {
			_requests.Enqueue(new BuildingRequest(prefab, context, callback));
		}

		/// <summary>
		/// When no request is in flight, currentRequest is a default struct with a null prefab, so
		/// only a null argument matches there; queued requests are then compared one by one.
		/// </summary>
		public bool HasRequestForBuilding(Building prefab) {
			if (currentRequest.prefab == prefab) {
				return true;
			}
			foreach (var request in _requests) {
				if (request.prefab == prefab) {
					return true;
				}
			}
			return false;
		}

		//================
		// Internal Logic:
		//================

		protected struct BuildingRequest {
			public Building prefab;
			public PlacementContext context;
			public BuildingQueueRequestHandledDelegate callback;

			public BuildingRequest(Building prefab, PlacementContext context, BuildingQueueRequestHandledDelegate callback) {
				this.prefab = prefab;
				this.context = context;
				this.callback = callback;
			}

			public void InvokeCallback(BuildingQueueRequestHandledDelegateArgs args) {
				callback?.Invoke(args);
			}
		}

		public void HandleNextRequest() {

            // While a search is running, the current request is kept; nothing is dequeued until
            // the finder leaves SEARCHING.
            if (_requests.Count == 0 || _placementFinder.state == PlacementFinderState.SEARCHING) {
				return;
			}

			// Reset before the new request becomes current, so Update treats it as failed unless
			// HandleSearchResult marks it done.
			_lastRequestSucceeded = false;

			_currentRequestNullable = _requests.Dequeue();

			// A request rejected here stays current without a search. Update then reports it as
			// failed once it sees the finder in STOPPED_FINISHED.
			if (!ValidateRequest(currentRequest))
			{
				return;
			}

			_placementFinder.FindPlacement(currentRequest.prefab, currentRequest.context, _decorators);
		}

		protected virtual bool ValidateRequest(BuildingRequest request)
		{
			return true;
		}

		/// <summary>
		/// Reads as a default struct when idle, so callers get a null prefab and context rather
		/// than an exception.
		/// </summary>
		private BuildingRequest currentRequest => _currentRequestNullable ?? default(BuildingRequest);

		/// <summary>
		/// Drives Update in a tight loop on the calling thread until nothing is pending. A zero or
		/// negative timeout means no limit, which is what the parameterless overload passes.
		/// </summary>
		public void ForceRequests(TimeSpan timeout) {
			var sw = Stopwatch.StartNew();
			while (pendingRequestCount > 0) {
				if (timeout > TimeSpan.Zero && sw.Elapsed >= timeout) {
					Debug.LogError("Timeout!");
					break;
				}
				Update();
			}
			sw.Stop();
		}

		public void ForceRequests() {
			ForceRequests(TimeSpan.Zero);
		}

		public override void OnActorAwake(IActor actor) {
			base.OnActorAwake(actor);

			_placementFinder = this.actor.Get<ActorPlacementFinder>();

			// Collects decorator components from this GameObject and its children once; every
			// queued search receives this same list.
			GetComponentsInChildren(_decorators);
		}

		private void Update() {
			if (!_placementFinder.initialized)
			{
				return;
			}

			// A ready result takes priority. The finished-state branch runs only on a later
			// Update, once no result is pending.
			if (_placementFinder.HasResult())
			{
				HandleSearchResult();
				return;
			}
			if (_placementFinder.state == PlacementFinderState.STOPPED_FINISHED) {
				// Reached after a search ends: an unsuccessful request is reported as failed, then
				// the slot is cleared so HandleNextRequest can dequeue the next one.
				if (isHandlingAnyRequest) {
					if (!_lastRequestSucceeded) {
						OnRequestFailed(currentRequest);
					}

					_currentRequestNullable = null;
				}

				HandleNextRequest();
			}
		}

		private void HandleSearchResult() {
			var request = currentRequest;

			if (!_placementFinder.TryGetResult(request.prefab, request.context, out var placement)) {
				// Keep looking - wait until we have result
				return;
			}

			_placementFinder.Stop();

			int placeXIndex, placeYIndex;

			var context = request.context;
			
			var building = context.hub;
			// The cast to object tests the raw reference. A hub that was assigned but whose Unity
			// object has since been destroyed fails the request. A null hub lets the build go
			// ahead and passes null to Building.Create in place of the hub's GameObject.
			if ((object)building != null && !building) {
				OnRequestFailed(request);
				_currentRequestNullable = null;
				return;
			}

			Tile.GetCoordinates(placement.tile, out placeXIndex, out placeYIndex);

			// Receivers on the prefab get the coordinates and rotation before Building.Create
			// runs. Receivers on the new instance get OnBuilt only after the paths are placed.
			request.prefab.Invoke<Building, IBuildingWillBeBuiltCallbackReceiver>(
				(receiver, buildingInstance) => receiver.OnWillBeBuilt(request.context.owner, buildingInstance, placeXIndex, placeYIndex, placement.rotation));

			var newBuilding = Building.Create(request.prefab, placeXIndex, placeYIndex, placement.rotation, request.context.owner, building?.gameObject);
			
			var connectivityNetwork = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(network.networkName);
			// Every path the placement found is laid on the reality layer of the network named by
			// this queue's network asset, owned by the requesting actor.
			foreach (var path in placement.paths)
			{
				connectivityNetwork.realityLayer.PlacePath(path.tiles, request.context.owner, null, ConnectivityNetworkLayer.PlaceOptions.NONE);
			}

			newBuilding.Invoke<Building, IBuildingBuiltCallbackReceiver>(
				(receiver, buildingInstance) => receiver.OnBuilt(buildingInstance));

			OnRequestSucceeded(request, newBuilding, placement);

			_placementFinder.Dispose(placement);
			// Marks success, so the next Update that sees STOPPED_FINISHED clears the slot without
			// calling OnRequestFailed.
			_lastRequestSucceeded = true;
		}

		protected void OnRequestSucceeded(BuildingRequest request, Building building, Placement placement)
		{
			var args = BuildingQueueRequestHandledDelegateArgs.Success(request.prefab, building, placement.tile,
				placement.rotation, placement.paths, request.context);
			// The request's own callback runs before the shared requestHandled event, on both
			// success and failure.
			request.InvokeCallback(args);
			requestHandled?.Invoke(args);
		}

		protected void OnRequestFailed(BuildingRequest request)
		{
			var args = BuildingQueueRequestHandledDelegateArgs.Failure(request.prefab, request.context);
			request.InvokeCallback(args);
			requestHandled?.Invoke(args);
		}
	}

	/// <summary>
	/// Base for actor components: OnActorAwake stores the owning actor for subclasses, and
	/// OnWorldBecameReady is an empty hook they override.
	/// </summary>
	public abstract class ActorComponent : MonoBehaviour, IActorComponent {
		public IActor actor { get; private set; }

		public virtual void OnActorAwake(IActor actor) {
			this.actor = actor;
		}

		public virtual void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Do nothing
		}
	}
}
