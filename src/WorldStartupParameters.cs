/*
 * Passes the choice of how to start a world between callers through one static slot. Stage wraps a
 * load or generate source, IsStaged tells whether one is waiting, and Retrieve hands it out once
 * and clears the slot. A load source carries only a file name. A generate source carries the
 * module, world and difficulty parameters, the user specification, option selections, an optional
 * scenario and an editor flag.
 */
using System.Collections.Generic;

namespace BelnoTor {

public partial class WorldStartupParameters {
	public class WorldSourceLoad : IWorldSource {
		public readonly string fileName;

		public WorldSourceLoad(string fileName) {
			this.fileName = fileName;
		}
	}

	public class WorldSourceGenerate : IWorldSource {
		public GameModule gameModule;
		public WorldParameters worldParameters;
		public DifficultyParameters difficultyParameters;
		public WGUserSpecification userSpecification;
		public List<KeyValuePair<string, int>> optionSelections;
		public ScenarioDefinition scenario;
		public bool scenarioEditorEnabled;

		/// <summary>
		/// Only the last three parameters are optional, defaulting to no option selections, no
		/// scenario and the editor off.
		/// </summary>
		public WorldSourceGenerate(GameModule gameModule, WorldParameters worldParameters, DifficultyParameters difficultyParameters, WGUserSpecification userSpecification, List<KeyValuePair<string, int>> optionSelections = null, ScenarioDefinition scenario = null, bool scenarioEditorEnabled = false) {
			this.gameModule = gameModule;
			this.worldParameters = worldParameters;
			this.difficultyParameters = difficultyParameters;
			this.userSpecification = userSpecification;
			this.optionSelections = optionSelections;
			this.scenario = scenario;
			this.scenarioEditorEnabled = scenarioEditorEnabled;
		}
	}

	/// <summary>
	/// Holds at most one staged instance; staging again replaces one not yet retrieved.
	/// </summary>
	private static WorldStartupParameters _stagedInstance;

	public IWorldSource worldSource { get; }

	/// <summary>
	/// Private, so instances are created only through Stage.
	/// </summary>
	private WorldStartupParameters(IWorldSource worldSource) {
		this.worldSource = worldSource;
	}

	public static bool IsStaged() {
		return _stagedInstance != null;
	}

	public static void Stage(IWorldSource worldSource) {
		_stagedInstance = new WorldStartupParameters(worldSource);
	}

	/// <summary>
	/// A second call without a new Stage in between returns null.
	/// </summary>
	public static WorldStartupParameters Retrieve() {
		WorldStartupParameters instance = _stagedInstance;
		_stagedInstance = null;
		return instance;
	}
}

}
