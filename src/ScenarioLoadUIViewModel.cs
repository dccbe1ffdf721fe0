/*
 * Lists scenario definitions by category, shows details of the chosen one and starts a game from
 * it. OnEnable groups every scenario asset into category entries, validating each one's objectives
 * through BuildScenarioEntry, then clears any selection. SetSelectedScenario marks one entry and,
 * for valid ones, fills the objective, event and property views. LoadScenario checks the
 * scenario's game module against the current and loadable ones, then stages world startup
 * parameters and asks the main menu to start the game. Awake must run first, since clearing and
 * property registration use the factory it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    public class ScenarioLoadUIViewModel : MonoBehaviour
    {
        /// <summary>
        /// Wraps one scenario for the list. isValid comes from objective validation, and
        /// description holds the scenario text followed by red warning lines.
        /// </summary>
        public class ScenarionUIEntry
        {
            public ScenarioDefinition scenarioDefinition;
            public bool isSelected;
            public bool isValid;

            public string name => scenarioDefinition.scenarioParameters.scenarioName;

            public string description { get; set; }

            public bool winOneMode => scenarioDefinition.scenarioParameters.winOneMode;
        }

        /// <summary>
        /// One category and the scenarios grouped under it in OnEnable.
        /// </summary>
        public class ScenarioCategoryUIEntry
        {
            public ScenarioCategory category;
            public List<ScenarionUIEntry> scenarios;

            public string name => category.categoryName;
        }

        public ScenarionUIEntry selectedScenario { get; set; }

        public bool hasSelectedScenario => selectedScenario != null;

        /// <summary>
        /// Starts on the objectives tab; the two tab methods only flip this flag.
        /// </summary>
        public bool objectivesTabSelected { get; set; } = true;

        public TMPro.TMP_Text scenarioTitle;
        public TMPro.TMP_Text scenarioInfo;

        public List<ScenarioCategoryUIView> selectedObjectiveCategories = new List<ScenarioCategoryUIView>();

        public List<ScenarioCategoryUIView> selectedEventCategories = new List<ScenarioCategoryUIView>();

        /// <summary>
        /// Reads the factory's live list, which RegisterProperties fills and Clear empties.
        /// </summary>
        public List<ScenarioPropertyUIView> selectedScenarioProperties => scenarioPropertiesViewFactory.properties;

        [GameDataObjectProperty(typeof(ScenarioCategory), null)]
        public ScenarioCategory optionalObjectiveCategory;

        public ScenarioExporter scenarioExporter;

        public WGComposition worldDataComposition;

        [GameDataObjectProperty(typeof(ScenarioCategory), null)]
        public ScenarioCategory userScenarioCategory;

        [GameDataObjectProperty(typeof(ScenarioCategory), null)]
        public ScenarioCategory eventsCategory;

        public EasyDialog dialog;

        [SerializeField]
        private ScenarioLocalizations scenarioLocalizations;

        [SerializeField]
        private GeneralLocalizations generalLocalizations;

        public List<ScenarioCategoryUIEntry> categories;

        private ScenarioPropertiesViewFactory scenarioPropertiesViewFactory;

        /// <summary>
        /// A selected but invalid scenario cannot be loaded.
        /// </summary>
        public bool canLoadSelectedScenario => selectedScenario != null && selectedScenario.isValid;

        private void Awake()
        {
            scenarioPropertiesViewFactory = new ScenarioPropertiesViewFactory(scenarioLocalizations, generalLocalizations);
        }

        private void OnEnable()
        {
            // Rebuilt on every enable, so the list always reflects the current scenario assets.
            Dictionary<ScenarioCategory, List<ScenarionUIEntry>> cats = new Dictionary<ScenarioCategory, List<ScenarionUIEntry>>();
            GameData.instance.GetAssets<ScenarioDefinition>().ForEach(s =>
            {
                // Scenarios without a category go under userScenarioCategory.
                ScenarioCategory cat = s.category ?? userScenarioCategory;
                List<ScenarionUIEntry> entries;
                if (!cats.TryGetValue(cat, out entries))
                {
                    entries = new List<ScenarionUIEntry>();
                    cats.Add(cat, entries);
                }
                entries.Add(BuildScenarioEntry(s));
            });

            // Each grouping becomes one category entry that holds the same list built above.
            this.categories = cats.Select(p => new ScenarioCategoryUIEntry
            {
                category = p.Key,
                scenarios = p.Value
            }).ToList();

            // Runs after categories is assigned, because clearing resets the flag of every listed
            // scenario. It also empties the detail views and the title and info texts.
            ClearSelectedScenario();
        }

        private ScenarionUIEntry BuildScenarioEntry(ScenarioDefinition scenario)
        {
            // warnings is a shared field reused for each scenario, so it must be cleared before
            // the next scenario is validated.
            warnings.Clear();
            bool isValid = true;
            for (int i = 0; i < scenario.scenarioParameters.objectives.Length; i++)
            {
                // A pair without its objective is left out, as ScenarioManager leaves it out.
                if (!scenario.scenarioParameters.objectives[i].objective)
                    continue;
                // Objective data is matched to the objective by the same index. When the scenario
                // has no stored data, Validate receives null.
                IScenarioObjectiveData objectiveData = scenario.scenarioData?.objectivesData?[i];
                // One failing objective marks the whole scenario invalid, but the loop continues
                // so that every warning is collected.
                if(!scenario.scenarioParameters.objectives[i].objective.Validate(objectiveData, this.scenarioLocalizations, warnings))
                    isValid = false;
            }
            // Each warning is wrapped in a red rich-text color tag and placed on its own line.
            var warningText = String.Join("\n", warnings.Select(w => "<color=\"red\">" + w + "</color>"));

            // The join always adds a newline after the description, even with no warnings:
            // "Survive" with no warnings becomes "Survive\n".
            return new ScenarionUIEntry
            {
                scenarioDefinition = scenario,
                isValid = isValid,
                description = string.Join("\n", scenario.scenarioParameters.scenarioDescription, warningText)
            };
        }

        private void RegisterObjectives(ScenarioDefinition scenarioDefinition)
        {
            // Cleared first, so views from the previous selection never mix in.
            this.selectedObjectiveCategories.Clear();
            for (int i = 0; i < scenarioDefinition.scenarioParameters.objectives.Length; i++)
            {
                ScenarioParameters.ObjectiveConstraintPair pair = scenarioDefinition.scenarioParameters.objectives[i];
                // Pairs missing either the objective or the constraint are not shown.
                if (!pair.objective || !pair.constraint)
                    continue;
                // Falls back to freshly created default data when the scenario stores none for
                // this index.
                IScenarioObjectiveData objectiveData = scenarioDefinition.scenarioData?.objectivesData?[i] ?? pair.objective.CreateData();
                bool isOptionnal = pair.objective.GetBoolLogic(objectiveData) == ScenarioObjectiveBoolLogicType.Optional;
                // Optional objectives are gathered in optionalObjectiveCategory and the others
                // under their objective's own category. A null category leaves the objective out
                // of the view.
                ScenarioCategory category = (isOptionnal ? this.optionalObjectiveCategory : pair.objective.category);
                if (!(category == null))
                {
                    // Categories are created on first use, so they appear in the order of their
                    // first objective.
                    ScenarioCategoryUIView categoryView = this.selectedObjectiveCategories.Find((ScenarioCategoryUIView e) => e.category == category);
                    if (categoryView == null)
                    {
                        categoryView = new ScenarioCategoryUIView
                        {
                            name = category.categoryName,
                            category = category
                        };
                        this.selectedObjectiveCategories.Add(categoryView);
                    }
                    string objectiveText = pair.objective.GetDescription(objectiveData);
                    string constraintText = pair.constraint.GetDescription(scenarioDefinition.scenarioData?.constraintsData?[i] ?? pair.constraint.CreateData());
                    // Preview values, since no progress has been made. index keeps the objective's
                    // position in the scenario's array even when earlier pairs were skipped.
                    categoryView.elements.Add(new ScenarioComponentEntryUIView
                    {
                        progress = 1f,
                        constraintProgress = 0f,
                        icon = pair.objective.GetIcon(objectiveData),
                        completed = false,
                        index = i,
                        description = objectiveText,
                        status = objectiveText,
                        constraintStatus = constraintText,
                        optional = isOptionnal
                    });
                }
            }
        }

        private void RegisterEvents(ScenarioDefinition scenarioDefinition)
        {
            this.selectedEventCategories.Clear();
            // The events category appears only when the scenario has permanent events.
            if (!(scenarioDefinition.scenarioParameters.permanentEvents.Length == 0))
            {
                ScenarioCategoryUIView category = new ScenarioCategoryUIView
                {
                    name = eventsCategory.categoryName,
                    category = eventsCategory
                };
                this.selectedEventCategories.Add(category);
                for (int i = 0; i < scenarioDefinition.scenarioParameters.permanentEvents.Length; i++)
                {
                    ScenarioWorldEvent worldEvent = scenarioDefinition.scenarioParameters.permanentEvents[i];
                    category.elements.Add(new ScenarioComponentEntryUIView
                    {
                        index = i,
                        icon = worldEvent.data.icon,
                        description = worldEvent.data.description,
                        status = worldEvent.data.eventName
                    });
                }
            }
        }

        public void OpenScenariosFolder()
        {
            // Opens the folder path returned by the exporter through Unity's URL handler.
            Application.OpenURL(scenarioExporter.GetExportedScenariosModPath(true));
        }

        private ScenarionUIEntry GetSelected()
        {
            return this.categories.SelectMany(c => c.scenarios).FirstOrDefault(s => s.isSelected);
        }

        public void LoadSelectedScenario()
        {
            // Loads by the isSelected flag rather than by selectedScenario; SetSelectedScenario
            // sets both together.
            var entry = this.categories.SelectMany(c => c.scenarios).FirstOrDefault(s => s.isSelected);
            if (entry != null)
            {
                LoadScenario(entry);
            }
        }

        public void LoadScenario(ScenarionUIEntry entry )
        {
            ScenarioDefinition scenario = entry.scenarioDefinition;
            // A scenario without a module uses the repository's default module.
            GameModule module = (!scenario.gameModule) ? CachedManagerBehaviour<GameModuleRepository>.instance.defaultModule : scenario.gameModule;
            // When the module differs from the active one, a warning dialog is shown and loading
            // stops; the dialog's callback does nothing.
            if (module != CachedManagerBehaviour<GameModuleRepository>.instance.currentModule)
            {
                dialog.Open(generalLocalizations.ui.warning, string.Format(scenarioLocalizations.warnings.differentModule, module.displayName), generalLocalizations.ui.cancel, null, delegate
                {
                    return;
                }, null);
                return;
            }
            // Checked after the module match, so a module mismatch is reported before a module
            // that cannot be loaded.
            if (!DlcManager.CanLoadGameModule(module))
            {
                dialog.Open(generalLocalizations.ui.warning, string.Format(scenarioLocalizations.warnings.missingModule, module.displayName), generalLocalizations.ui.cancel, null, delegate
                {
                    return;
                }, null);
                return;
            }
            // The scenario's world, difficulty and option selections, plus the composition chosen
            // by GetWorldComposition, are staged before StartGame is called.
            WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceGenerate(module, scenario.worldParameters, scenario.difficultyParameters, new WGUserSpecification(GetWorldComposition(scenario)), scenario.optionSelections, scenario, false));
            CachedManagerBehaviour<MainMenu>.instance.StartGame();
        }

        private WGComposition GetWorldComposition(ScenarioDefinition definition)
        {
            // Order of precedence: a heightmap name, then stored world data, then the scenario's
            // own composition. A heightmap name or a missing composition both give the current
            // module's standard composition.
            if (!string.IsNullOrEmpty(definition.heightmapName))
            {
                return CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.standardComposition;
            }
            if (definition.worldData)
            {
                return this.worldDataComposition;
            }
            if (!(definition.composition != null))
            {
                return CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.standardComposition;
            }
            return definition.composition;
        }

        public void SetSelectedScenario(ScenarionUIEntry entry)
        {
            // Only one entry stays selected across all categories.
            this.categories.ForEach(c => c.scenarios.ForEach(s => s.isSelected = false));
            entry.isSelected = true;
            this.selectedScenario = entry;
            // An invalid entry is still selected, but its objective, event and property lists are
            // not rebuilt here.
            if (entry.isValid)
            {
                this.RegisterObjectives(entry.scenarioDefinition);
                this.RegisterEvents(entry.scenarioDefinition);
                scenarioPropertiesViewFactory.RegisterProperties(entry.scenarioDefinition);
            }
        }

        private void ClearSelectedScenario()
        {
            scenarioPropertiesViewFactory.Clear();

            this.selectedEventCategories.Clear();
            this.selectedObjectiveCategories.Clear();
            this.categories.ForEach(c => c.scenarios.ForEach(s => s.isSelected = false));
            this.scenarioTitle.text = "";
            this.scenarioInfo.text = "";
            this.selectedScenario = null;
        }

        public void SelectObjectivesTab()
        {
            objectivesTabSelected = true;
        }

        public void SelectPropertiesTab()
        {
            objectivesTabSelected = false;
        }

        /// <summary>
        /// Scratch list reused by BuildScenarioEntry to hold each scenario's validation messages.
        /// </summary>
        private List<string> warnings = new List<string>();
    }
}
