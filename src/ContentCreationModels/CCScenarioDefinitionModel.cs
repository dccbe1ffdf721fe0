/*
 * Converts scenario definitions in both directions between the JSON-facing model and the runtime
 * ScenarioDefinition asset. Loading runs Construct and then LoadData, which copies plain values
 * and turns each stored name into its asset through ContentCreationUtil or the
 * GameModuleRepository. The FromRuntimeType methods do the reverse, writing each asset's name, or
 * the module's id, back into a model. Nested structs repeat that pair of Get and FromRuntimeType
 * for parameters, objectives, permanent events and their build settings.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace BelnoTor.ContentCreationModels {

    [ContentCreationModel(entityType = typeof(ScenarioDefinition))]
    public class CCScenarioDefinitionModel : CCSingleSOModel<ScenarioDefinition> {
        public string id;
        public ScenarioParameters scenarioParameters;
        public ScenarioData scenarioData;
        public DifficultyParameters difficultyParameters;
        public WorldParameters worldParameters;
        public List<KeyValuePair<string, int>> optionSelections;
        public string worldData;
        public string heightmap;
        public string composition;
        public string gameModule;

        public override void LoadData() {
            obj.id = this.id;
            // scenarioParameters is resolved through its own Get. scenarioData, the difficulty and
            // world parameters, and optionSelections are assigned as they are, so the option list
            // is shared with the model rather than copied.
            obj.scenarioParameters = this.scenarioParameters.Get();
            obj.scenarioData = this.scenarioData;
            obj.difficultyParameters = this.difficultyParameters;
            obj.worldParameters = this.worldParameters;
            obj.worldData = ContentCreationUtil.ResolveAsset<WorldData>(worldData);
            obj.optionSelections = this.optionSelections;
            // The heightmap stays a name on the runtime object, unlike worldData and composition,
            // which are resolved to assets.
            obj.heightmapName = this.heightmap;
            obj.composition = ContentCreationUtil.ResolveAsset<WGComposition>(composition);
            // gameModule holds a module id, which is looked up in the GameModuleRepository
            // instance rather than among game data assets.
            obj.gameModule = CachedManagerBehaviour<GameModuleRepository>.instance.GetModule(gameModule);
        }

        /// <summary>
        /// The created ScriptableObject takes the scenario id as its name instead of the model's
        /// name field.
        /// </summary>
        protected override string GetScriptableObjectName() => id;

        /// <summary>
        /// Builds a model from a runtime scenario. worldData and composition may be absent, in
        /// which case they give null names, and each nested value goes through its own
        /// FromRuntimeType.
        /// </summary>
        public static CCScenarioDefinitionModel FromRuntimeType(ScenarioDefinition scenario) {
            return new CCScenarioDefinitionModel {
                id = scenario.id,
                scenarioParameters = ScenarioParameters.FromRuntimeType(scenario.scenarioParameters),
                scenarioData = scenario.scenarioData,
                difficultyParameters = scenario.difficultyParameters,
                worldParameters = scenario.worldParameters,
                worldData = scenario.worldData?.name,
                optionSelections = scenario.optionSelections,
                heightmap = scenario.heightmapName,
                composition = scenario.composition?.name,
                gameModule = scenario.gameModule.id,
            };
        }

        [System.Serializable]
        public struct ScenarioParameters {
            public ObjectiveConstraintPair[] objectives;
            public string[] globalConstraints;
            public string scenarioName;
            public string scenarioDescription;
            public bool demolishing;
            public bool bankruptcy;
            public bool loans;
            //to not break scenario loading, this property needs to handle both the STR (old) and the SWE (new) types when loading data
            //when loading scenarios created with the old structure, use the custom converter to select what values need to be loaded into the old helper struct
            [JsonProperty(ItemConverterType = typeof(PermanentEventMigrator))]
            public ScenarioWorldEvent[] permanentEvents;
            public string[] restrictedBuildings;
            public string[] restrictedTags;
            public bool winOneMode;

            /// <summary>
            /// Builds the runtime parameters. Objectives and permanent events are converted element
            /// by element through their own Get methods, and the constraint, building and tag name
            /// arrays are resolved as game data.
            /// </summary>
            public BelnoTor.ScenarioParameters Get() => new BelnoTor.ScenarioParameters{
                objectives = objectives.Select(x => x.Get()).ToArray(),
                constraints = ContentCreationUtil.ResolveGameDataAssets<ScenarioConstraint>(globalConstraints).ToArray(),
                loans = loans,
                bankruptcy = bankruptcy,
                demolishing = demolishing,
                scenarioName = scenarioName,
                scenarioDescription = scenarioDescription,
                permanentEvents = permanentEvents.Select(e => e.Get()).ToArray(),
                restrictedBuildings = ContentCreationUtil.ResolveGameDataAssets<Building>(restrictedBuildings).ToArray(),
                restrictedTags = ContentCreationUtil.ResolveGameDataAssets<BuildingTag>(restrictedTags).ToArray(),
                winOneMode = winOneMode,
            };

            /// <summary>
            /// Inverse of Get: each asset array becomes an array of asset names, and objective
            /// pairs and permanent events go through their own FromRuntimeType.
            /// </summary>
            public static CCScenarioDefinitionModel.ScenarioParameters FromRuntimeType(BelnoTor.ScenarioParameters scenarioParameters) {
                return new CCScenarioDefinitionModel.ScenarioParameters {
                    objectives = scenarioParameters.objectives.Select(ObjectiveConstraintPair.FromRuntimeType).ToArray(),
                    globalConstraints = scenarioParameters.constraints.Select(x => x.name).ToArray(),
                    scenarioName = scenarioParameters.scenarioName,
                    scenarioDescription = scenarioParameters.scenarioDescription,
                    demolishing = scenarioParameters.demolishing,
                    bankruptcy = scenarioParameters.bankruptcy,
                    loans = scenarioParameters.loans,
                    permanentEvents = scenarioParameters.permanentEvents.Select(ScenarioWorldEvent.FromRuntimeType).ToArray(),
                    restrictedBuildings = scenarioParameters.restrictedBuildings.Select(x => x.name).ToArray(),
                    restrictedTags = scenarioParameters.restrictedTags.Select(x => x.name).ToArray(),
                    winOneMode = scenarioParameters.winOneMode,
                };
            }

            public class PermanentEventMigrator : JsonConverter<ScenarioWorldEvent> {
                /// <summary>
                /// Writing always uses the newer object form, so a scenario read in the string form
                /// is saved back in the object form.
                /// </summary>
                public override void WriteJson(JsonWriter writer, ScenarioWorldEvent value, JsonSerializer serializer) {
                    serializer.Serialize(writer, value);
                }

                public override ScenarioWorldEvent ReadJson(JsonReader reader, System.Type objectType, ScenarioWorldEvent existingValue, bool hasExistingValue, JsonSerializer serializer) {
                    // A bare string token holds only the event name; it becomes an event with that
                    // name in data and with settings left null. Any other token, such as an object
                    // with data and settings keys, is read as a whole ScenarioWorldEvent.
                    if (reader.TokenType == JsonToken.String)
                        return new ScenarioWorldEvent {
                            data = (string)reader.Value,
                        };
                    else
                        return serializer.Deserialize<ScenarioWorldEvent>(reader);
                }
            }
        }
        /// <summary>
        /// Permanent event as written in JSON: the event's asset name plus optional build settings.
        /// </summary>
        public struct ScenarioWorldEvent {
            public string data;
            public WorldEventBuildSettings[] settings;

            /// <summary>
            /// data is resolved as a StaticWorldEventData asset. A null settings array stays null
            /// instead of becoming empty, which is the case for every event read from the string
            /// form.
            /// </summary>
            public BelnoTor.ScenarioWorldEvent Get() => new BelnoTor.ScenarioWorldEvent {
                data = ContentCreationUtil.ResolveGameDataAsset<StaticWorldEventData>(data),
                settings = settings?.Select(s => s.Get())?.ToArray()
            };

            /// <summary>
            /// Writes the event asset's name and converts each settings entry back, keeping null
            /// settings as null.
            /// </summary>
            public static ScenarioWorldEvent FromRuntimeType(BelnoTor.ScenarioWorldEvent e) => new ScenarioWorldEvent {
                data = e.data.name,
                settings = e.settings?.Select(WorldEventBuildSettings.FromRuntimeType)?.ToArray()
            };
        }

        /// <summary>
        /// Build settings for a permanent event, given as name lists of recipes, buildings and
        /// products.
        /// </summary>
        public struct WorldEventBuildSettings {
            public string[] recipes;
            public string[] buildings;
            public string[] products;

            /// <summary>
            /// Each list is resolved only when its array is present; a missing array gives a null
            /// list, not an empty one.
            /// </summary>
            public WorldEventEffectBuildSettings Get() => new WorldEventEffectBuildSettings {
                recipes = recipes != null ? ContentCreationUtil.ResolveGameDataAssets<Recipe>(recipes).ToList() : null,
                buildings = buildings != null ? ContentCreationUtil.ResolveGameDataAssets<Building>(buildings).ToList() : null,
                products = products != null ? ContentCreationUtil.ResolveGameDataAssets<ProductDefinition>(products).ToList() : null,
            };

            /// <summary>
            /// Maps each asset list back to names, passing null lists through as null.
            /// </summary>
            public static WorldEventBuildSettings FromRuntimeType(WorldEventEffectBuildSettings settings) => new WorldEventBuildSettings {
                recipes = settings.recipes?.Select(r => r.name)?.ToArray(),
                buildings = settings.buildings?.Select(b => b.name)?.ToArray(),
                products = settings.products?.Select(p => p.name)?.ToArray(),
            };
        }

        [System.Serializable]
        public struct ObjectiveConstraintPair {
            public string objective;
            public string constraint;

            /// <summary>
            /// The objective resolves as a ScenarioObjective and its constraint as a
            /// ScenarioConstraint, the same type used for the global constraints.
            /// </summary>
            public BelnoTor.ScenarioParameters.ObjectiveConstraintPair Get() => new BelnoTor.ScenarioParameters.ObjectiveConstraintPair {
                constraint = ContentCreationUtil.ResolveGameDataAsset<ScenarioConstraint>(constraint),
                objective = ContentCreationUtil.ResolveGameDataAsset<ScenarioObjective>(objective),
            };

            /// <summary>
            /// Stores the objective and the constraint by their asset names.
            /// </summary>
            public static ObjectiveConstraintPair FromRuntimeType(BelnoTor.ScenarioParameters.ObjectiveConstraintPair pair) => new ObjectiveConstraintPair {
                objective = pair.objective.name,
                constraint = pair.constraint.name,
            };
        }
    }
}
