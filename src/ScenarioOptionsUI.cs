/*
 * Options screen for building a custom scenario. CreateScenario first syncs the UI into the option
 * values. It then reads the objectives, ID, seed, events and buildings options by key, and
 * assembles a new ScenarioDefinition from them and the running game's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	public class ScenarioOptionsUI : ConfigurableOptionsUI
	{
		public Localizations localizations;
		public GameMode scenarioGameMode;

		protected override OptionDescriptionModel GetDescription(NewGameOption option)
		{
			return new DifficultyOptionDescriptionModel(option.displayName, option.description, false);
		}

		/// <summary>
		/// The scenario that the chosen options describe, on the running game's module, difficulty
		/// and world parameters: its id, the seed its world is made from, the selected buildings
		/// restricted, the selected events permanent, and each selected objective (the money
		/// objective, or the production objective of its product) with its amount, paired with the
		/// time limit of its years.
		/// </summary>
		public ScenarioDefinition CreateScenario()
		{
			SyncUIToLogic();
			GameParametersManager game = ManagerBehaviour<GameParametersManager>.instance;
			WorldParameters world = game.world;
			// Every objective shares the first time-limit constraint asset, and indexing [0]
			// throws if none exists.
			ScenarioConstraint timeLimit = GameData.instance.GetAssets<ScenarioConstraintTimeLimit>()[0];
			var objectives = new List<ScenarioParameters.ObjectiveConstraintPair>();
			var objectivesData = new List<IScenarioObjectiveData>();
			var constraintsData = new List<IScenarioConstraintData>();
			ScenarioOptionObjectivesData chosen = GetOptionValue<ScenarioOptionObjectivesData>("scenarioObjectives");
			// Flattens all categories and keeps the selected entries in display order. Each entry
			// adds one item at the same index to objectives, objectivesData and constraintsData,
			// so the three arrays stay parallel.
			foreach (ScenarioObjectivesListViewUI.ObjectiveEntry entry in chosen.categories.SelectMany(c => c.objectiveEntries).Where(e => e.selected))
			{
				// A product entry maps to the first production objective for that product, and any
				// other entry to the first money objective. FirstOrDefault yields null when
				// nothing matches.
				ScenarioObjective objective = entry.userData is ProductDefinition product
					? GameData.instance.GetAssets<ScenarioObjectiveProduction>().FirstOrDefault(o => o.product == product)
					: (ScenarioObjective)GameData.instance.GetAssets<ScenarioObjectiveMoney>().FirstOrDefault();
				objectives.Add(new ScenarioParameters.ObjectiveConstraintPair(objective, timeLimit));
				// For example, an entry of 500 units over 20 years becomes amount 500 here and a
				// 20-year limit on the next line.
				objectivesData.Add(new ScenarioObjectiveAmountData { amount = entry.amount, boolLogicType = entry.optional ? ScenarioObjectiveBoolLogicType.Optional : ScenarioObjectiveBoolLogicType.Normal });
				constraintsData.Add(new ScenarioConstraintTimeData { limit = new GamePeriod { years = entry.time } });
			}

			ScenarioDefinition scenario = ScriptableObject.CreateInstance<ScenarioDefinition>();
			scenario.id = GetOptionValue<string>("scenarioId");
			scenario.gameModule = CachedManagerBehaviour<GameModuleRepository>.instance.currentModule;
			scenario.difficultyParameters = game.difficulty;
			// The composition is the scenario's own (its content model names it); the model's world
			// parameters hold none.
			scenario.composition = world.composition;
			// The seed string is used as an int if it parses, e.g. '12345'. Otherwise, as with the
			// 20-digit default, the absolute value of its string hash is used.
			scenario.worldParameters = new WorldParameters
			{
				lane = world.lane, regionSize = world.regionSize, size = world.size, aiCount = world.aiCount,
				settlementNames = world.settlementNames, aiNames = world.aiNames, regions = world.regions, endGame = world.endGame,
				techTree = world.techTree, riverCount = world.riverCount,
				seed = int.TryParse(GetOptionValue<string>("scenarioSeed"), out int seed) ? seed : Mathf.Abs(GetOptionValue<string>("scenarioSeed").GetHashCode())
			};
			// Time limits travel with each objective pair, so the global constraint arrays stay
			// empty. Event settings are picked by the difficulty's eventDifficulty, and building
			// userData is cast back to Building, as ValueMaskListViewUIBuildings stores it.
			scenario.scenarioParameters = new ScenarioParameters
			{
				scenarioName = scenario.id,
				objectives = objectives.ToArray(),
				constraints = new ScenarioConstraint[0],
				winOneMode = chosen.winOneMode,
				permanentEvents = GetOptionValue<ScenarioOptionEventData>("scenarioEvents").events.Where(e => e.selected)
					.Select(e => new ScenarioWorldEvent { data = e.worldEventData, settings = e.settings[game.difficulty.eventDifficulty] }).ToArray(),
				restrictedBuildings = GetOptionValue<ValueMaskOptionData>("scenarioBuildings").categories.SelectMany(c => c.elements).Where(e => e.selected)
					.Select(e => (Building)e.userData).ToArray(),
				restrictedTags = new BuildingTag[0],
				restrictedBuildingCategories = new DataCategory[0]
			};
			// These data arrays follow the same order as the objective pairs above.
			scenario.scenarioData = new ScenarioData { objectivesData = objectivesData.ToArray(), constraintsData = constraintsData.ToArray(), globalConstraintsData = new IScenarioConstraintData[0] };
			return scenario;
		}

		[Serializable]
		[LocalizedType]
		public class Localizations
		{
			[Header("Generic")]
			public string enabled;
			public string disabled;
			public string eventsCategoryName;

			[Serializable]
			[LocalizedType]
			public class Option
			{
				public string name;
				[TextArea]
				public string description;

				public Option(string name)
				{
					this.name = name;
				}
			}

			[Serializable]
			[LocalizedType]
			public class EnumOption : Option
			{
				public string[] values;

				public EnumOption(string name) : base(name)
				{
				}
			}
		}
	}
}
