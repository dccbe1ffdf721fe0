/*
 * A Unity asset that bundles what is needed to start one scenario: its rules, starting element
 * data, world, generation settings and heightmap name. The exporter fills worldData and builds
 * file names from the scenario name and id.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	[UnityEngine.CreateAssetMenu(fileName = "New Scenario", menuName = "Rise of Industry/Scenarios/Scenario")]
	[LocalizedType]
	[SavegameGameDataObject(gameDataType = "scenarioDefinitions")]
	public class ScenarioDefinition : ScriptableObject
	{
		[NonLocalizedField]
		public string id;
		
		[GameDataObjectProperty(typeof(ScenarioCategory))]
		public ScenarioCategory category;

		public GameModule gameModule;
		
		public WorldData worldData;

		public ScenarioData scenarioData;
		
		public ScenarioParameters scenarioParameters;

		public DifficultyParameters difficultyParameters;

		public WorldParameters worldParameters;

		public List<KeyValuePair<string, int>> optionSelections;
		
		public string heightmapName;

		public WGComposition composition;
	}
}
