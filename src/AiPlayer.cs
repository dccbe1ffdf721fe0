/*
 * Represents a computer-controlled player. Create instantiates a prefab and sets its id, name,
 * personality and color, records the arguments needed to rebuild it from a savegame, and registers
 * it with the actor manager. Initialize must run before GetState, TakeTurn or Tick, because those
 * forward to the brain instance that Initialize creates or re-initializes. The owned-region list
 * is updated together with the zone manager component, and each change is announced through
 * regionAdded or regionRemoved. Difficulty is built once from the preset's option values and then
 * cached. HatesProduct checks a product, and the ingredients of its first recipe recursively,
 * against the personality's hated buildings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BehaviorDesigner.Runtime;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelnoTor
{
	[SavegameEntityObject]
	public class AiPlayer : Player
	{
		[SerializeField]
		private AiPlayerPersonality _personality;
		[GameDataObjectProperty(typeof(AiPlayerBrain))]
		public AiPlayerBrain brain;
		public Preset difficultyPreset;

		/// <summary>
		/// Created fresh in Initialize for a new game. For a loaded game the saved instance is kept
		/// and only re-initialized.
		/// </summary>
		[SavegameSerialized] private AiPlayerBrainInstance _brainInstance;
		[SavegameSerialized] private List<Region> _ownedRegions = new List<Region>();
		/// <summary>
		/// Cache for TryGetDifficultyParametersOverride. It has no savegame attribute, so it is
		/// rebuilt on first use after loading.
		/// </summary>
		private DifficultyParameters _customDifficultyParameters;

		public AiPlayerPersonality personality
		{
			get { return _personality; }
		}

		public AiPlayerBuildingQueue buildingQueue
		{
			get { return this.Get<AiPlayerBuildingQueue>(); }
		}

		public AiPlayerZoneManager zones
		{
			get { return this.Get<AiPlayerZoneManager>(); }
		}

		public ReadOnlyList<Region> ownedRegions
		{
			get { return new ReadOnlyList<Region>(_ownedRegions); }
		}

		public event Action<Region> regionAdded, regionRemoved;

		[SavegameEntityConstructor]
		[NotNull]
		public static AiPlayer Create(AiPlayer prefab, AiPlayerPersonality personality, string name, Vector3S color, int id = -1)
		{
			// A negative id asks the actor manager for a new one. The stored constructor
			// parameters end with the id actually used, so rebuilding the player reuses it.
			id = id >= 0 ? id : ManagerBehaviour<ActorManager>.instance.GetUniqueActorId();
			var aiPlayer = Object.Instantiate(prefab);
			aiPlayer.id = id;
			aiPlayer.actorName = name;
			aiPlayer._personality = personality;
			aiPlayer._color = new Color(color.x, color.y, color.z);

			// The values follow the order of Create's parameters. The prefab and personality are
			// stored as identifiers, and the resolved id is stored in place of -1.
			aiPlayer._constructorParameters = new object[]
			{
				SavegamePrefabIdentifier.Create(prefab),
				SavegamePrefabIdentifier.Create(personality),
				aiPlayer.actorName,
				color,
				id
			};

			ManagerBehaviour<ActorManager>.instance.RegisterActor(aiPlayer);
			return aiPlayer;
		}

		public void Initialize(bool isLoadedFromSavegame)
		{
			if (!isLoadedFromSavegame)
			{
				_brainInstance = new AiPlayerBrainInstance();
			}

			// This runs for both new and loaded games, so the brain is bound to this player and
			// its brain asset either way.
			_brainInstance.Initialize(this, brain, isLoadedFromSavegame);
		}

		public AiPlayerBrainState GetState()
		{
			return _brainInstance.state;
		}

		public T GetState<T>() where T : AiPlayerBrainState
		{
			// The cast throws InvalidCastException if the current state is not a T.
			return (T) GetState();
		}

		public void TakeTurn()
		{
			_brainInstance.TakeTurn();
		}

		public AiPlayerTurnResult Tick()
		{
			return _brainInstance.Tick();
		}

		public void SetStartingRegion([NotNull] Region region)
		{
			Debug.Log(string.Format("{0} chose '{1}' as starting region.", this, region.settlement.settlementName));
			// The choice takes effect by queueing a headquarters in that region through the
			// building queue.
			buildingQueue.BuildHq(region, null);
		}

		public void AddRegion(Region region)
		{
			// The list, the zone manager and the event are updated in this order, so handlers
			// already see the region as owned.
			_ownedRegions.Add(region);
			zones.AddRegion(region);
			regionAdded?.Invoke(region);
		}

		public void RemoveRegion(Region region)
		{
			// Removing a region that is not owned leaves the list unchanged, but the zone manager
			// is still told and regionRemoved is still raised.
			_ownedRegions.Remove(region);
			zones.RemoveRegion(region);
			regionRemoved?.Invoke(region);
		}

		[NotNull]
		public BehaviourTreeAiPlayerBrainState GetBehaviourTreeState()
		{
			// Reads the behaviour tree variable named "state". The cast throws if that variable
			// holds another type.
			return (BehaviourTreeAiPlayerBrainState) GetComponent<BehaviorTree>().GetVariable("state").GetValue();
		}

		#region Overrides

		public override bool TryGetDifficultyParametersOverride(out DifficultyParameters difficultyParametersOverride)
		{
			// Null doubles as "not computed yet", so a null result would be looked up again on
			// every call.
			if (_customDifficultyParameters == null)
			{
				_customDifficultyParameters = GetCustomDifficultyParameters();
			}

			difficultyParametersOverride = _customDifficultyParameters;
			return difficultyParametersOverride != null;
		}

		private DifficultyParameters GetCustomDifficultyParameters()
		{
			// Maps each option id to the option and the value index chosen by difficultyPreset. If
			// several preset values share an id, the last one found wins.
			var options = new Dictionary<string, KeyValuePair<INewGameOptionIndexable, int>>();
			foreach (PresetValue presetValue in GameData.instance.GetAssetsRO(typeof(PresetValue)))
			{
				if (presetValue.preset == difficultyPreset)
				{
					NewGameOptionIndexable option = presetValue.option;
					options[option.id] = new KeyValuePair<INewGameOptionIndexable, int>(option, presetValue.valueIndex);
				}
			}

			try
			{
				// A missing "dispatch", "prices" or "upkeep" id throws KeyNotFoundException, and a
				// value that is not a float throws InvalidCastException. Either case falls back to
				// the global difficulty.
				return new DifficultyParameters
				{
					dispatch = GetOptionValue<float>(options["dispatch"]),
					prices = GetOptionValue<float>(options["prices"]),
					upkeep = GetOptionValue<float>(options["upkeep"])
				};
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return ManagerBehaviour<GameParametersManager>.instance.difficulty;
			}
		}

		private T GetOptionValue<T>(KeyValuePair<INewGameOptionIndexable, int> kv)
		{
			// The stored int is an index into the option's values, which GetObjectValue resolves.
			// The result is then unboxed to T.
			return (T) kv.Key.GetObjectValue(kv.Value);
		}

		public bool HatesProduct([NotNull] ProductDefinition product)
		{
			// With nothing hated, no product can be hated, so the recursion stops here at once.
			if (personality.hatedBuildings.Count == 0)
			{
				return false;
			}

			// Find origins
			// Return false if no origins found (e.g. not craftable)
			ReadOnlyList<Building> origins = RecipeDatabase.instance.GetOriginsOfProduct(product);
			if (origins.count == 0)
			{
				return false;
			}

			// If first origin is in any hated building category then it's specifically hated by AI
			if (origins[0].category.IsInAnyCategory(personality.hatedBuildings))
			{
				return true;
			}

			// Check first recipe
			ReadOnlyList<Recipe> recipes = RecipeDatabase.instance.GetRecipes(product);
			if (recipes.count == 0)
			{
				return false;
			}

			// If any of the ingredients is specifically hated then this product is hated as well, recursive
			foreach (var ingredient in recipes[0].ingredients.entries)
			{
				// Example: if product P's first recipe takes ingredient Q, and Q's first origin is
				// in a hated category, HatesProduct(P) is true even though P's own origin is not
				// hated.
				if (HatesProduct(ingredient.definition))
				{
					return true;
				}
			}

			return false;
		}

		protected override void OnDestroy()
		{
			// The brain is disposed before the base teardown runs.
			_brainInstance.Dispose();
			base.OnDestroy();
		}

		#endregion
	}
}
