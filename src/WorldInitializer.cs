/*
 * Boots the game world when its scene awakes, either generating a new world or loading a savegame,
 * depending on startup parameters staged beforehand. If nothing is staged, it first stages
 * parameters built from its inspector debug settings. Either path sets up state right away and
 * returns coroutines that report WorldLoadState progress. The loading screen runs them if one
 * exists; otherwise they are stepped here in order, one step per frame. Loading restores terrain,
 * random state and resources, builds meshes, and then applies the savegame's contents on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BelnoTor {

public class WorldInitializer : MonoBehaviour {
	/// <summary>
	/// Used only when nothing was staged: either a savegame path to load, or a module, parameters
	/// and an optional scenario for a new world.
	/// </summary>
	[Serializable]
	public struct DebugParameters {
		public bool loadSavegame;
		public string savegamePath;
		public GameModule module;
		public WGComposition compositionOverride;
		public Tutorial tutorial;
		public CampaignConfig campaign;
		public ScenarioDefinition scenario;
		public WorldParameters worldParameters;
		public DifficultyParameters difficultyParameters;
	}

	public DebugParameters debug;
	private Theme _oldTheme;

	/// <summary>
	/// Bootstrapping runs in Awake, so startup parameters must be staged before this component
	/// wakes, or the debug settings are used instead.
	/// </summary>
	private void Awake() {
		BootstrapGame();
	}

	private void BootstrapGame() {
		// PrepareDebugGame always stages something, so Retrieve below returns a non-null instance.
		if (!WorldStartupParameters.IsStaged()) {
			PrepareDebugGame();
		}

		// Retrieve clears the staged instance, so a later bootstrap falls back to the debug
		// settings unless something stages again.
		WorldStartupParameters startupParameters = WorldStartupParameters.Retrieve();
		IEnumerator<WorldLoadState>[] initWgCoroutine = GetWgActions(startupParameters);
		// Null means the source was neither a generate nor a load source; nothing is started and
		// the scenario manager does not get the parameters.
		if (initWgCoroutine == null) {
			Debug.LogError("Invalid source type!");
			return;
		}

		// Set only after the source type is accepted, and before any routine runs.
		ManagerBehaviour<ScenarioManager>.instance.worldStartupParameters = startupParameters;

		// With a loading screen present, it owns running the routines; otherwise they run here
		// with no progress display.
		if (WorldLoadingScreen.instance != null) {
			WorldLoadingScreen.instance.StartLoading(initWgCoroutine);
		}
		else {
			StartCoroutine(LoadWithoutLoadingScreenRoutine(initWgCoroutine));
		}
	}

	/// <summary>
	/// Picks the routine by the runtime type of the world source; any other IWorldSource type
	/// leaves the result null.
	/// </summary>
	private IEnumerator<WorldLoadState>[] GetWgActions(WorldStartupParameters startupParameters) {
		IEnumerator<WorldLoadState>[] initWgCoroutine = null;
		var generateSource = startupParameters.worldSource as WorldStartupParameters.WorldSourceGenerate;
		if (generateSource != null) {
			initWgCoroutine = InitializeNewGame(generateSource);
		}
		else {
			var loadSource = startupParameters.worldSource as WorldStartupParameters.WorldSourceLoad;
			if (loadSource != null) {
				initWgCoroutine = InitializeLoading(loadSource);
			}
		}

		return initWgCoroutine;
	}

	/// <summary>
	/// Builds a source from the inspector settings and stages it, so that BootstrapGame can
	/// retrieve it like parameters staged elsewhere.
	/// </summary>
	private void PrepareDebugGame() {
		if (debug.loadSavegame) {
			WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceLoad(debug.savegamePath));
		} 
		else {
			// A set scenario overrides the module, world parameters and difficulty from the debug
			// settings. The debug tutorial and campaign are applied only when there is no
			// scenario.
			GameModule module = debug.scenario ? debug.scenario.gameModule : debug.module;
			WorldParameters worldParameters = debug.scenario ? debug.scenario.worldParameters : debug.worldParameters;
			if (!debug.scenario) {
				worldParameters.tutorial = debug.tutorial;
				worldParameters.campaign = debug.campaign;
			}

			DifficultyParameters diffParams = debug.scenario ? debug.scenario.difficultyParameters : debug.difficultyParameters;
			WGUserSpecification userSpec = new WGUserSpecification(debug.compositionOverride);
			// The null argument leaves optionSelections unset; the scenario is passed through even
			// if none is set.
			var source = new WorldStartupParameters.WorldSourceGenerate(module, worldParameters, diffParams, userSpec, null, debug.scenario);
			WorldStartupParameters.Stage(source);
		}
	}

	/// <summary>
	/// Module, state, player, parameters and manager flags are all set as soon as this is called.
	/// Only world generation, mesh generation and final initialization are handed back, in the
	/// order they are to run.
	/// </summary>
	private IEnumerator<WorldLoadState>[] InitializeNewGame(WorldStartupParameters.WorldSourceGenerate worldSourceGenerate) {

		// Set up core game data
		CachedManagerBehaviour<GameModuleRepository>.instance.SetModule(worldSourceGenerate.gameModule);
		State.Create();
		HumanPlayer.Create();

		// Create world parameters
		ManagerBehaviour<GameParametersManager>.instance.world = worldSourceGenerate.worldParameters;
		ManagerBehaviour<GameParametersManager>.instance.difficulty = worldSourceGenerate.difficultyParameters;
		ManagerBehaviour<GameParametersManager>.instance.optionSelections = worldSourceGenerate.optionSelections;

		// Setup up runtime world data
		ManagerBehaviour<World>.instance.creationSavegameBuild = GameVersion.Get().buildWithAppendedText;
		// The size is assigned before PrepareWorld, as in the loading path.
		ManagerBehaviour<World>.instance.size = worldSourceGenerate.worldParameters.size;
		ManagerBehaviour<World>.instance.isLoadedFromSavegame = false;
		ManagerBehaviour<World>.instance.PrepareWorld();

		// Setup up manager states
		ManagerBehaviour<PermitManager>.instance.permitManagementEnabled = worldSourceGenerate.worldParameters.regions && !worldSourceGenerate.difficultyParameters.grantAllPermits;
		ManagerBehaviour<TechTreeManager>.instance.isEnabled = worldSourceGenerate.worldParameters.techTree;
		// With a campaign enabled, the tutorial is forced off and a configured tutorial only
		// produces a log message; the tutorial asset itself is not assigned.
		if (!worldSourceGenerate.worldParameters.campaignEnabled) {
			ManagerBehaviour<TutorialManager>.instance.tutorial = worldSourceGenerate.worldParameters.tutorial;
			ManagerBehaviour<TutorialManager>.instance.isTutorialActive = worldSourceGenerate.worldParameters.tutorialEnabled;
		}
		else {
			if (worldSourceGenerate.worldParameters.tutorial) {
				Debug.Log("Warning! Cannot activate tutorial when campaign enabled!");
			}

			ManagerBehaviour<TutorialManager>.instance.isTutorialActive = false;
		}

		// The scenario may be null when the source was built without one.
		ManagerBehaviour<ScenarioManager>.instance.SetScenario(worldSourceGenerate.scenario);
		ManagerBehaviour<ScenarioManager>.instance.isEditing = worldSourceGenerate.scenarioEditorEnabled;

		// A missing achievement manager only logs a warning, and generation continues.
		if (AchievementManager.instance) {
			AchievementManager.instance.achievementsEnabled = worldSourceGenerate.worldParameters.enableAchievements;
		}
		else {
			Debug.LogWarning($"{typeof(AchievementManager)} null during WG.");
		}

		WGUserSpecification userSpec = worldSourceGenerate.userSpecification;
		int seed = worldSourceGenerate.worldParameters.seed;
		// The seed from the world parameters goes with the user specification into generation.
		IEnumerator<WorldLoadState> cor1 = ManagerBehaviour<World>.instance.Generate(userSpec, seed);
		IEnumerator<WorldLoadState> cor2 = ManagerBehaviour<World>.instance.GenerateMeshes();
		IEnumerator<WorldLoadState> cor3 = ManagerBehaviour<World>.instance.FinishInitialization();
		// Mesh generation and final initialization follow generation in this order.
		return new[] {cor1, cor2, cor3};
	}

	/// <summary>
	/// Reading, deserializing, module selection and savegame updating happen right away; the rest
	/// is returned as two routines. A failure during the immediate part yields an empty array
	/// instead.
	/// </summary>
	private IEnumerator<WorldLoadState>[] InitializeLoading(WorldStartupParameters.WorldSourceLoad worldSourceLoad) {
		Savegame sg;
		// The same updater instance updates the savegame and is later passed to
		// FinishInitialization.
		var sgUpdater = new SavegameUpdaterSystem(new ReflectionBasedSavegameUpdaterLocator());
		// A file that can't be read, is no savegame or of an unknown version fails the load with
		// its reason, as a failed generation does.
		try {
			sg = Savegame.Deserialize(File.ReadAllBytes(worldSourceLoad.fileName));
			// The savegame's module is made active before the updater runs on the savegame.
			GameModule module = CachedManagerBehaviour<GameModuleRepository>.instance.GetModule(sg.module);
			CachedManagerBehaviour<GameModuleRepository>.instance.SetModule(module);
			sgUpdater.UpdateSavegame(sg);
		}
		catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException) {
			ManagerBehaviour<World>.instance.generationResult = WGResult.Fail(worldSourceLoad.fileName + ": " + e.Message);
			Debug.LogError(ManagerBehaviour<World>.instance.generationResult.message);
			// An empty array is not null, so BootstrapGame still proceeds and runs no routines;
			// the failure is carried by generationResult.
			return new IEnumerator<WorldLoadState>[0];
		}

		SavegameWorldData worldData = sg.worldData;
		World world = ManagerBehaviour<World>.instance;
		// The world size is a single value, taken from sizeX.
		world.isLoadedFromSavegame = true;
		world.size = worldData.sizeX;
		world.PrepareWorld();

		// LoadSavegame is an iterator, so it captures world, worldData and sg and does its work
		// only when stepped, after this method has returned.
		IEnumerator<WorldLoadState> cor1 = LoadSavegame(world, worldData, sg);
		IEnumerator<WorldLoadState> cor2 = ManagerBehaviour<World>.instance.FinishInitialization(sgUpdater);

		return new[] {cor1, cor2};
	}

	/// <summary>
	/// Progress runs 0 to 0.1 for terrain, 0.1 to 0.25 for resources, 0.25 to 0.75 for meshes and
	/// 0.75 to 1 for the savegame contents. Nested routines are rescaled into their band. Mesh
	/// progress 0.5, for example, reports 0.25 + 0.5 × 0.5 = 0.5.
	/// </summary>
	private IEnumerator<WorldLoadState> LoadSavegame(World world, SavegameWorldData worldData, Savegame savegame) {
		yield return new WorldLoadState(LocalizedTextTable.instance.mapCleanUp, 0f);

		world.height.SetHeightData(Utils.CopyArray(worldData.height));
		// Biomes are stored as bytes and cast back to the Biome enum one element at a time.
		world.biomes.biomes = Array.ConvertAll(worldData.biomes, byteBiome => (Biome) byteBiome);
		world.water.SetWaterData(Utils.CopyArray(worldData.water));
		world.worldName = worldData.worldName;

		// The saved internal state of System.Random is written into its private _seedArray field by
		// reflection, so random values continue the same sequence as before saving.
		world.deterministicRandom = new System.Random();
		typeof(System.Random)
			.GetField("_seedArray", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(world.deterministicRandom, Utils.CopyArray(worldData.randomState));

		// World parameters come from the savegame itself, not from a staged source.
		ManagerBehaviour<GameParametersManager>.instance.world = savegame.worldParameters;

		// Resources are placed before meshes are generated below.
		yield return new WorldLoadState(LocalizedTextTable.instance.placingResources, 0.1f);

		// Each entry maps a resource asset id to its saved nodes.
		foreach (var pair in worldData.resourceNodes) {
			string resourceId = pair.Key;
			// Entries with a null or empty resource id are skipped.
			if (string.IsNullOrEmpty(resourceId)) {
				continue;
			}

			ResourceNode resourceNode = GameData.instance.GetAsset<ResourceNode>(resourceId);
			foreach (SavegameResourceNodeData data in pair.Value) {
				// One resource node of that asset is created for each saved data entry.
				ResourceNode.Create(resourceNode, data);
			}
		}

		// Meshes are built inside this routine, before the savegame contents are applied on top.
		IEnumerator<WorldLoadState> generateMeshes = world.GenerateMeshes();
		while (generateMeshes.MoveNext()) {
			// Each mesh step's text is passed on and its percentage mapped into the 0.25 to 0.75
			// band.
			yield return new WorldLoadState(generateMeshes.Current.stateText, 0.25f + generateMeshes.Current.percentage * 0.5f);
		}

		// Load Savegame on top of generated world
		IEnumerator<WorldLoadState> loadSavegame = ManagerBehaviour<SavegameManager>.instance.LoadSavegame(savegame);

		// Savegame progress 0.4, for example, reports 0.75 + 0.4 × 0.25 = 0.85.
		while (loadSavegame.MoveNext()) {
			yield return new WorldLoadState(loadSavegame.Current.stateText, 0.75f + loadSavegame.Current.percentage * 0.25f);
		}

		// Runs once, after the savegame routine has been stepped to its end.
		ManagerBehaviour<World>.instance.UpdateAllTiles(WorldUpdateMask.ALL_NOVISUALS, true);
	}

	/// <summary>
	/// Steps each routine to completion before starting the next, waiting for the end of a frame
	/// after each step; the yielded WorldLoadState values are discarded.
	/// </summary>
	private IEnumerator LoadWithoutLoadingScreenRoutine(IEnumerator<WorldLoadState>[] actions) {
		foreach (var action in actions) {
			while (action.MoveNext()) {
				yield return new WaitForEndOfFrame();
			}
		}
	}
}

/// <summary>
/// Event payload telling whether the world was loaded from a savegame rather than generated.
/// </summary>
public struct WorldReadyEvent {
	public readonly bool isLoadedFromSavegame;

	public WorldReadyEvent(bool isLoadedFromSavegame) {
		this.isLoadedFromSavegame = isLoadedFromSavegame;
	}
}

}
