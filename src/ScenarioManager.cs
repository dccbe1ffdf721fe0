/*
 * Runs the active scenario during play. When the world becomes ready, it builds per-game copies of
 * the defined objectives and constraints and binds them to saved or cloned data. It then watches
 * player actions and day ends to record completed objectives, and fails the scenario when a
 * constraint breaks. It also vetoes forbidden building and demolishing, claims the speed override
 * while editing, and applies permanent world events on a fresh start. Objective i, its paired
 * constraint i and completion record i share one index, while global constraints have their own
 * indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	[SavegameManagerObject]
	public class ScenarioManager : ManagerBehaviour<ScenarioManager>, IWorldReadyListener, IBuildingValidator, 
		IDemolishValidator, IGameSpeedOverride, ILateWorldReadyListener
	{
		#region Data Fields
		
		[SavegameSerialized]
		public ScenarioDefinition scenario;

		public WorldStartupParameters worldStartupParameters;
		
		[SavegameSerialized]
		public bool usedCheats;
		
		[SerializeField]
		private ScenarioEndPanel.ScenarioEndUIViewModel endUi;
		
		[SerializeField]
		public bool hasScenarioCompleted;

		[SerializeField]
		public bool hasScenarioFailed;

		public ScenarioParameters scenarioParameters => scenario?.scenarioParameters;

		public WorldData scenarioWorldData => scenario?.worldData;

		public Texture2D scenarioHeightmap => assetHeightmap ? assetHeightmap : importedHeightmap;
		
		/// <summary>
		/// Indexed like scenarioParameters.objectives; an entry stays null when its pair lacks an
		/// objective or a constraint.
		/// </summary>
		private ScenarioObjective[] objectiveInstances;
		/// <summary>
		/// Sized by the objective count, not the constraint count, because entry i is the
		/// constraint paired with objective i.
		/// </summary>
		private ScenarioConstraint[] constraintInstances;
		private ScenarioConstraint[] globalConstraintInstances;

		private Texture2D assetHeightmap;
		private Texture2D importedHeightmap;

		public readonly ScenarioTrackerRecipeUsers recipeUserTracker = new ScenarioTrackerRecipeUsers();
		private HeightmapImporter heightmapImporter = new HeightmapImporter();
		
		private readonly HashSet<Building> restrictedBuildings = new HashSet<Building>();

		
		[SavegameSerialized]
		private CompletedObjective[] completedObjectives;
		
		[SavegameSerialized]
		private ScenarioData scenarioData;
		
		public bool isEditing
		{
			get;
			set;
		}
		
		public bool hasScenario
		{
			get;
			private set;
		}

		/// <summary>
		/// Goes false once the scenario completes or fails, which stops all further action
		/// handling, polling and building tracking.
		/// </summary>
		public bool isScenarioActive => hasScenario && !hasScenarioCompleted && !hasScenarioFailed;
		
		public event Action OnScenarioFailEvent;
		public event Action OnScenarioCompleteEvent;
		
		#endregion

		#region Data Methods

		protected override void Awake()
		{
			base.Awake();
			
			// Registering here is what lets Validate and CanBuild veto demolish and build
			// requests.
			ManagerBehaviour<DemolishManager>.instance.RegisterValidator(this);
			
			ManagerBehaviour<BuildingManager>.instance.RegisterValidator(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			ClearScenarioData();
			if (importedHeightmap)
			{
				Destroy(importedHeightmap);
			}
		}

		public void SetScenario(ScenarioDefinition scenario)
		{
			this.scenario = scenario;
		}
		
		#endregion
		
		#region Scenario World Events
		
		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			hasScenario = scenario != null;
			if (hasScenario)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
				ManagerBehaviour<BuildingManager>.instance.OnBuildingDestroyed += OnBuildingDestroyed;
				ManagerBehaviour<BuildingManager>.instance.OnBuildingRegistered += OnBuildingRegistered;
				ManagerBehaviour<EventDispatcher>.instance.AddReceiver<GameActionPerformedEvent>(this, OnGameActionPerformed);
				
				// Elements are built before the world-ready call is forwarded to them, so each one
				// already has its data bound.
				InitializeScenario();
				objectiveInstances.OfType<IWorldReadyListener>().ForEach(o => o.OnWorldBecameReady(isLoadedFromSavegame));
				constraintInstances.OfType<IWorldReadyListener>().ForEach(o => o.OnWorldBecameReady(isLoadedFromSavegame));
				globalConstraintInstances.OfType<IWorldReadyListener>().ForEach(o => o.OnWorldBecameReady(isLoadedFromSavegame));
			}
		}

		public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Permanent events are applied only on a fresh start, so loading a save does not apply
			// them again.
			if (!isLoadedFromSavegame && hasScenario)
			{
				ApplyPermanentEvents();
			}
		}

		private void OnGameActionPerformed(GameActionPerformedEvent e)
		{
			if (e.performer != Player.localPlayer || !isScenarioActive)
			{
				return;
			}

			// Objectives are checked before constraints. When one action completes objective i,
			// IsCompleted(i) becomes true, and its paired constraint is skipped for that same
			// action.
			for (int i = 0; i < objectiveInstances.Length; i++)
			{
				if (!IsCompleted(i) && objectiveInstances[i] != null && objectiveInstances[i].CheckCompleted(e.action))
				{
					CompleteObjective(i);
				}
			}

			for (int i = 0; i < constraintInstances.Length; i++)
			{
				if (!IsCompleted(i) && constraintInstances[i] != null && constraintInstances[i].CheckFailed(e.action))
				{
					// The first failing constraint ends the scenario and returns, so the
					// completion check below is not reached for this action.
					OnScenarioFail();
					return;
				}
			}
			
			for (int i = 0; i < globalConstraintInstances.Length; i++)
			{
				if (globalConstraintInstances[i].CheckFailed(e.action))
				{
					OnScenarioFail();
					return;
				}
			}
			
			CheckHasScenarioCompleted();
		}

		void PollActiveObjectives(GameDate date)
		{
			// Exceptions are logged and not rethrown, so a faulty element cannot break the
			// TimeManager's day-end callback.
			try
			{
				for (int i = 0; i < objectiveInstances.Length; i++)
				{
					if (!IsCompleted(i) && objectiveInstances[i] != null && objectiveInstances[i].pollingEnabled && objectiveInstances[i].PollCompletedOnDayEnd(date))
					{
						CompleteObjective(i);
					}
				}

				// Completion is checked before constraints are polled. If the scenario completes
				// here, ClearScenarioData has emptied the arrays, and PollActiveConstraints finds
				// nothing to fail.
				CheckHasScenarioCompleted();
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("Exception in {0}", nameof(PollActiveObjectives));
				Debug.LogException(e);
			}
		}

		void PollActiveConstraints()
		{
			try
			{
				for (int i = 0; i < constraintInstances.Length; i++)
				{
					if (!IsCompleted(i) && constraintInstances[i] != null && constraintInstances[i].pollingEnabled && constraintInstances[i].PollFailed())
					{
						OnScenarioFail();
						return;
					}
				}
				
				foreach (var constraint in globalConstraintInstances)
				{
					if (constraint.pollingEnabled && constraint.PollFailed())
					{
						OnScenarioFail();
						return;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("Exception in {0}", nameof(PollActiveConstraints));
				Debug.LogException(e);
			}
		}

		private void OnDayEnd(GameDate today)
		{
			if (!isScenarioActive)
			{
				return;
			}

			PollActiveObjectives(today);
			PollActiveConstraints();
		}

		private void OnScenarioFail()
		{
			hasScenarioFailed = true;
			OnScenarioFailEvent?.Invoke();
		}

		private void OnScenarioComplete()
		{
			hasScenarioCompleted = true;
			// The event fires before the instances are destroyed, so handlers can still read
			// progress, status and icons.
			OnScenarioCompleteEvent?.Invoke();
			ClearScenarioData();
		}
		#endregion

		#region Scenario Functions
		
		private void CacheScenarioProperties()
		{
			restrictedBuildings.Clear();
			foreach (var building in scenarioParameters.restrictedBuildings)
			{
				restrictedBuildings.Add(building);
			}
		}
		
		private void InitializeScenario()
		{
			int count = scenarioParameters.objectives.Length;
			int constraintCount = scenarioParameters.constraints.Length;

			// A null scenarioData means no save supplied one. The definition's data is cloned so
			// that play never mutates the asset's arrays.
			bool isFreshStart = scenarioData == null;
			if (scenarioData == null)
			{
				scenarioData = scenario.scenarioData?.Clone() ?? new ScenarioData();
			}

			CacheScenarioProperties();
			recipeUserTracker.RegisterAllBuildings();

			
			// Destroys instances left from an earlier initialization before new arrays replace
			// them.
			objectiveInstances?.DestroyAll();
			constraintInstances?.DestroyAll();
			globalConstraintInstances?.DestroyAll();

			// Resize keeps loaded records up to the objective count and pads with empty ones. For
			// example, 3 saved records and 4 objectives give those 3 plus one uncompleted record.
			// A null array becomes a new one.
			Array.Resize(ref completedObjectives, count);
			objectiveInstances = new ScenarioObjective[count];
			constraintInstances = new ScenarioConstraint[count];
			globalConstraintInstances = new ScenarioConstraint[constraintCount];

			ValidateScenarioData();
			
			InstantiateElements();
			
			// Completion is reset on a fresh start; a load from a save keeps its records.
			if (isFreshStart)
			{
				Array.Clear(completedObjectives, 0, completedObjectives.Length);
			}
		}
		
		/// <summary>
		/// Fills only empty slots, so saved progress survives. Pairs missing an objective or
		/// constraint keep null data, matching the null instances InstantiateElements leaves for
		/// them.
		/// </summary>
		private void ValidateScenarioData()
		{
			int count = scenarioParameters.objectives.Length;
			int constraintCount = scenarioParameters.constraints.Length;

			Utils.InitializeOrResize(ref scenarioData.objectivesData, count);
			Utils.InitializeOrResize(ref scenarioData.constraintsData, count);
			Utils.InitializeOrResize(ref scenarioData.globalConstraintsData, constraintCount);
			
			for (int i = 0; i < count; ++i)
			{
				var pair = scenarioParameters.objectives[i];
				if (pair.objective && pair.constraint)
				{
					if (scenarioData.objectivesData[i] == null)
					{
						scenarioData.objectivesData[i] = pair.objective.CreateData();
					}

					if (scenarioData.constraintsData[i] == null)
					{
						scenarioData.constraintsData[i] = pair.constraint.CreateData();
					}
				}
			}
			
			for (int i = 0; i < constraintCount; ++i)
			{
				if (scenarioData.globalConstraintsData[i] == null)
				{
					scenarioData.globalConstraintsData[i] = scenarioParameters.constraints[i].CreateData();
				}
			}
		}

		private void InstantiateElements()
		{
			int count = scenarioParameters.objectives.Length;
			int constraintCount = scenarioParameters.constraints.Length;
            
			for (int i = 0; i < count; ++i)
			{
				var pair = scenarioParameters.objectives[i];
				if (pair.objective && pair.constraint)
				{
					// Unity's Instantiate copies the asset, so per-game state lives in the copy
					// and the definition stays unchanged.
					objectiveInstances[i] = Instantiate(pair.objective);
					constraintInstances[i] = Instantiate(pair.constraint);

					// Objectives keep the given data object by reference, so what they record
					// lands in scenarioData, which is saved.
					objectiveInstances[i].SetData(scenarioData.objectivesData[i]);
					constraintInstances[i].SetData(scenarioData.constraintsData[i]);
				}
			}
			
			for (int i = 0; i < constraintCount; ++i)
			{
				globalConstraintInstances[i] = Instantiate(scenarioParameters.constraints[i]);
				globalConstraintInstances[i].SetData(scenarioData.globalConstraintsData[i]);
			}
		}

		private void CheckHasScenarioCompleted()
		{
			bool hasScenarioCompleted = false;
			
			// In win-one mode, any completed Normal objective wins. Otherwise every Normal
			// objective must be complete, while Optional ones and null entries are ignored. For
			// example, with Normal, Normal, Optional, completing the two Normal ones wins. With no
			// Normal objectives at all, the first check wins.
			if (scenarioParameters.winOneMode)
			{
				for (int i = 0; i < objectiveInstances.Length; i++)
				{
					if (objectiveInstances[i] != null && objectiveInstances[i].IsNormal && completedObjectives[i].objective)
					{
						hasScenarioCompleted = true;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < objectiveInstances.Length; i++)
				{
					if (objectiveInstances[i] != null && objectiveInstances[i].IsNormal && completedObjectives[i].objective == false)
					{
						return;
					}
				}
				hasScenarioCompleted = true;
			}


			if (hasScenarioCompleted)
			{
				OnScenarioComplete();
			}
		}
		
		/// <summary>
		/// Stores the summed objective and constraint scores and today's date for this index, so
		/// both instances at the index must exist.
		/// </summary>
		public void CompleteObjective(int index)
		{
			if (!isScenarioActive)
			{
				return;
			}
			
			if (completedObjectives.Length != scenarioParameters.objectives.Length)
			{
				Array.Resize(ref completedObjectives, scenarioParameters.objectives.Length);
			}
			
			var pair = scenarioParameters.objectives[index];
			completedObjectives[index] = new CompletedObjective
			{
				objective = pair.objective,
				constraint = pair.constraint,
				score = objectiveInstances[index].CalculateScore() + constraintInstances[index].CalculateScore(),
				completedOn = ManagerBehaviour<TimeManager>.instance.today
			};
		}

		private void ApplyPermanentEvents()
		{
			// Each event is triggered once as permanent and forced, using the local player's world
			// events and the event's optional build settings.
			foreach (var permanentEvent in scenario.scenarioParameters.permanentEvents)
			{
				var creationParams = WorldEventCreationParams.GetFromPool();
				creationParams.settings = permanentEvent.settings;
				creationParams.permanent = true;
				creationParams.forceEvent = true;
				ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(permanentEvent.data, Player.localPlayer.worldEvents, creationParams);
			}
		}
		
		#endregion

		#region Inspection

		/// <summary>
		/// Resets everything, including saved data and completion records; ClearScenarioData alone
		/// keeps those and only drops the live instances.
		/// </summary>
		public void ClearScenario()
		{
			hasScenario = false;
			scenarioData = null;
			scenario = null;
			completedObjectives = null;
			ClearScenarioData();
		}

		private void ClearScenarioData()
		{
			objectiveInstances?.DestroyAll();
			constraintInstances?.DestroyAll();
			globalConstraintInstances?.DestroyAll();
			// Empty arrays rather than null, so later loops and DestroyAll calls on them do
			// nothing instead of throwing.
			objectiveInstances = new ScenarioObjective[0];
			constraintInstances = new ScenarioConstraint[0];
			globalConstraintInstances = new ScenarioConstraint[0];
			recipeUserTracker.Clear();
		}
		
		public void RegenerateScenarioMap()
		{
			if (worldStartupParameters == null)
			{
				return;
			}
			
			CachedManagerBehaviour<MainMenu>.instance.ReturnToMainMenuImmediately(mainMenu => mainMenu.StartCoroutine(StartScenarioGeneration(mainMenu, worldStartupParameters)));
		}
		
		private IEnumerator StartScenarioGeneration(MainMenu mainMenu, WorldStartupParameters startupParameters)
		{
			// Waits one frame before staging the world source and starting the game.
			yield return null;
			
			WorldStartupParameters.Stage(startupParameters.worldSource);
			mainMenu.StartGame();
		}
		
		#endregion
		
		#region Scenario Building Validation
		
		private void OnBuildingDestroyed(Building building)
		{
			// Building changes are fed to recipeUserTracker only while the scenario is running.
			if (isScenarioActive)
			{
				recipeUserTracker.RemoveBuilding(building);	
			}
		}

		private void OnBuildingRegistered(Building building)
		{
			if (isScenarioActive)
			{
				recipeUserTracker.AddBuilding(building);	
			}
		}
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Sums the stored objective-plus-constraint scores and the current score of each global
		/// constraint instance.
		/// </summary>
		public int GetFinalScore()
		{
			int score = 0;
			foreach (var completedObjective in completedObjectives)
			{
				score += completedObjective.score;
			}
			
			foreach (var constraint in globalConstraintInstances)
			{
				score += constraint.CalculateScore();
			}
			
			return score;
		}

		public bool IsCompleted(int index)
		{
			// Out-of-range indexes count as not completed rather than throwing.
			if (index < 0 || index >= completedObjectives.Length)
			{
				return false;
			}

			// Unity's object truth test: true only when the record holds a live objective
			// reference.
			return completedObjectives[index].objective;
		}

		public GameDate GetCompletionTime(int index)
		{
			if (index < 0 || index >= completedObjectives.Length)
			{
				return GameDate.MIN_DATE;
			}

			return completedObjectives[index].completedOn;
		}

		public float GetProgress(int index)
		{
			return objectiveInstances[index].GetProgress();
		}

		public float GetConstraintProgress(int index)
		{
			return constraintInstances[index].GetProgress();
		}

		public string GetObjectiveDescription(int index)
		{
			return objectiveInstances[index].GetDescription();
		}

		public ScenarioWorldEvent GetPermanentEvent(int index)
		{
			return scenarioParameters.permanentEvents[index];
		}
		
		public string GetObjectiveStatus(int index)
		{
			return objectiveInstances[index].GetStatus();
		}
		
		public string GetConstraintStatus(int index)
		{
			return constraintInstances[index].GetStatus();
		}
		
		public SVGAsset GetIcon(int index)
		{
			return objectiveInstances[index].GetIcon();
		}
		
		public ScenarioCategory GetObjectiveCategory(int index)
		{
			// The null check lets callers ask about pairs without an instance; the other index
			// getters need an instance to exist.
			return objectiveInstances[index]?.category;
		}
		
		public bool IsObjectiveOptional(int index)
		{
			return objectiveInstances[index].IsOptional;
		}
		
		public int ObjectivesCount => scenarioParameters?.objectives.Length ?? 0;
		public int PermanentEventCount => scenarioParameters?.permanentEvents.Length ?? 0;
		#endregion

		#region Overrides
		
		/// <summary>
		/// Demolishing is allowed with no scenario, when the scenario permits it, or while editing.
		/// </summary>
		public bool Validate()
		{
			// scenario restricts demolishing, say no
			return !hasScenario || scenarioParameters.demolishing || isEditing;
		}

		public bool CanBuild(Building building)
		{
			// A building is refused if it is listed, carries any restricted tag, or falls in any
			// restricted category. A null category list imposes no category limit.
			return !hasScenario || (!restrictedBuildings.Contains(building) && !building.HasAnyTag(scenarioParameters.restrictedTags) &&
			       (scenarioParameters.restrictedBuildingCategories == null || scenarioParameters.restrictedBuildingCategories.All(c => !building.category.IsInCategory(c))));
		}

		public bool OverrideSpeedLevel(int currentSpeedLevel, out int speedLevel)
		{
			// Claims the override only while editing, reporting level -1.
			speedLevel = -1;
			return isEditing;
		}

		#endregion

		#region Helper Structs

		/// <summary>
		/// One completion record per objective index, saved with the game; objective doubles as the
		/// completed flag.
		/// </summary>
		[Serializable]
		[SavegameSpecialSerialized]
		private struct CompletedObjective
		{
			[SavegameSerialized]
			public ScenarioObjective objective;
			
			[SavegameSerialized]
			public ScenarioConstraint constraint;
			
			[SavegameSerialized]
			public int score;
			
			[SavegameSerialized]
			public GameDate completedOn;
		}

		#endregion
	}
}
