using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The tutorial of the running game, if one is played. Once the world is ready it runs the
	/// tutorial's steps in order, one objective at a time.
	/// </summary>
	[SavegameManagerObject]
	public class TutorialManager : ManagerBehaviour<TutorialManager>
	{
		[SavegameSerialized]
		public Tutorial tutorial;

		[SavegameSerialized]
		public bool isTutorialActive;

		/// <summary>
		/// How AI players schedule their work while the tutorial runs; none keeps their own.
		/// </summary>
		public AiSchedulingStrategy tutorialSchedulingStrategy;

		/// <summary>
		/// Objectives that don't poll every frame are polled once every this many frames.
		/// </summary>
		public int pollIntervalFrames = 10;

		/// <summary>
		/// The objective of the running step; null when no step runs.
		/// </summary>
		public TutorialObjective activeObjective { get; private set; }

		private int _stepIndex = -1;

		private readonly List<TutorialObjectiveTarget> _targets = new List<TutorialObjectiveTarget>();

		/// <summary>
		/// Outside a tutorial every region may be an AI's start; in a tutorial only regions that
		/// nobody holds a permit for.
		/// </summary>
		public bool IsValidAiPlayerRegion(Region region)
		{
			if (!isTutorialActive)
			{
				return true;
			}

			return region && ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region) == null;
		}

		public bool TryGetAiSchedulingStrategyOverride(out AiSchedulingStrategy strategy)
		{
			strategy = isTutorialActive ? tutorialSchedulingStrategy : null;
			return strategy != null;
		}

		public void RegisterTarget(TutorialObjectiveTarget target)
		{
			if (!_targets.Contains(target))
			{
				_targets.Add(target);
			}
		}

		public void UnregisterTarget(TutorialObjectiveTarget target)
		{
			_targets.Remove(target);
		}

		/// <summary>
		/// Adds the registered targets that point at the objective to result.
		/// </summary>
		public void GetTargets(ClickGameObjectTutorialObjective objective, List<TutorialObjectiveTarget> result)
		{
			foreach (TutorialObjectiveTarget target in _targets)
			{
				if (target && target.IsObjectiveTarget(objective))
				{
					result.Add(target);
				}
			}
		}

		/// <summary>
		/// Whether the player may use the UI object: always outside a tutorial's steps; in one, when
		/// it ignores input filtering (TutorialIgnoreInputFiltering on it, or on a parent that
		/// applies it to its children) or the running step lets the player interact with it.
		/// </summary>
		public bool CanInteractWith(GameObject target)
		{
			if (!isTutorialActive || !activeObjective)
			{
				return true;
			}

			for (Transform parent = target.transform; parent != null; parent = parent.parent)
			{
				TutorialIgnoreInputFiltering ignore = parent.GetComponent<TutorialIgnoreInputFiltering>();
				if (ignore && (parent == target.transform || ignore.applyToChildren))
				{
					return true;
				}
			}

			return activeObjective.CanInteractWith(target);
		}

		/// <summary>
		/// A tile is open to building unless the running step leaves it out of the tiles it allows.
		/// </summary>
		public bool CanBuildAt(int tile, Direction rotation)
		{
			if (!isTutorialActive || !activeObjective)
			{
				return true;
			}

			List<int> tiles = ListPool<int>.Get();
			tiles.Add(tile);
			activeObjective.RemoveInvalidPathTiles(tiles);
			bool allowed = tiles.Count > 0;
			ListPool<int>.Return(tiles);
			return allowed;
		}

		/// <summary>
		/// While a place-path step runs, a path may be placed only as that step allows; tiles off
		/// its route are cut away on placement by RemoveInvalidPathTiles.
		/// </summary>
		public bool CanPlacePath(List<int> path)
		{
			PlacePathTutorialObjective placePath = activeObjective as PlacePathTutorialObjective;
			return !isTutorialActive || !placePath || placePath.CanPlacePath(path);
		}

		/// <summary>
		/// Cuts a path down to the tiles the running step allows.
		/// </summary>
		public void RemoveInvalidPathTiles(List<int> path)
		{
			if (isTutorialActive && activeObjective)
			{
				activeObjective.RemoveInvalidPathTiles(path);
			}
		}

		/// <summary>
		/// The steps act on the laid-out world (its towns), so they start on the WorldReadyEvent,
		/// after every world-ready listener, the settlements' initial build among them, has run.
		/// </summary>
		private void Start()
		{
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<WorldReadyEvent>(this, e => OnWorldBecameReady(e.isLoadedFromSavegame));
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			if (!isTutorialActive || !tutorial || activeObjective)
			{
				return;
			}

			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<GameActionPerformedEvent>(this, OnGameActionPerformed);
			ManagerBehaviour<CameraManager>.instance.SetMode(new LockedCameraMode());
			// Steps before debugStartFromStep are skipped.
			_stepIndex = tutorial.debugStartFromStep - 1;
			ActivateNextStep();
		}

		private void Update()
		{
			if (!activeObjective || !activeObjective.pollingEnabled)
			{
				return;
			}

			if (!activeObjective.pollEveryFrame && Time.frameCount % pollIntervalFrames != 0)
			{
				return;
			}

			if (activeObjective.PollObjectiveCompleted())
			{
				CompleteActiveObjective();
			}
		}

		/// <summary>
		/// Only the local player's actions count.
		/// </summary>
		private void OnGameActionPerformed(GameActionPerformedEvent e)
		{
			if (activeObjective && e.performer == Player.localPlayer && activeObjective.CheckCompleted(e.action))
			{
				CompleteActiveObjective();
			}
		}

		private void CompleteActiveObjective()
		{
			TutorialObjective completed = activeObjective;
			activeObjective = null;
			completed.OnCompleted();
			ActivateNextStep();
		}

		/// <summary>
		/// After the last step the tutorial counts as completed.
		/// </summary>
		private void ActivateNextStep()
		{
			_stepIndex++;
			if (_stepIndex >= tutorial.steps.Length)
			{
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<GameActionPerformedEvent>(this);
				tutorial.Complete();
				return;
			}

			activeObjective = tutorial.steps[_stepIndex].objective;
			activeObjective.OnActivated();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (ManagerBehaviour<EventDispatcher>.instance)
			{
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<GameActionPerformedEvent>(this);
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<WorldReadyEvent>(this);
			}
		}
	}
}
