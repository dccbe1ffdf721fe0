/*
 * Turns the player's new-game option choices into world, difficulty and world-generation settings,
 * then hands them to the main menu to start a game. Play is the entry point. It validates first,
 * copies the UI state into the options, and builds the world and difficulty parameter objects. It
 * then picks the assistant campaign, reports the start to analytics when that manager exists, and
 * builds the generator overrides from the base class. Last it calls PrepareGame and then
 * StartGame. The gameMode field decides which career-only features, AI opponents, loan and
 * infinite money are switched on.
 */
using Automata.Analytics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    public class DifficultyScreenViewModel : NewGameScreenViewModel
    {
        /// <summary>
        /// Inside this class GameMode means this enum. Only CAREER turns on regions, end game, tech
        /// tree, achievements, AI opponents and a starting loan. Only FREEPLAY turns on infinite
        /// money. SCENARIO_CREATE only changes the last flag passed to PrepareGame.
        /// </summary>
        public enum GameMode
        {
            CAREER,
            FREEPLAY,
            SCENARIO,
            SCENARIO_CREATE
        }

        public GeneralLocalizations localizations;
        public EasyDialog dialog;

        public GameMode gameMode;

        /// <summary>
        /// On a validation failure the error is logged and shown in the dialog with an OK button,
        /// and nothing below runs, so no game is prepared.
        /// </summary>
        public void Play()
        {
            string error;
            if (!Validate(out error))
            {
                Debug.LogError($"Could not start game because: {error}");
                dialog.Open(localizations.ui.couldNotStartGame, error, localizations.ui.ok);
                return;
            }

            // Called before any builder reads an option value through _optionsUi, so the builders
            // see the values as they stand in the UI.
            _optionsUi.SyncUIToLogic();

            WorldParameters      parameters     = BuildWorldParameters();
            DifficultyParameters difficulty     = BuildDifficultyParameters();
            Debug.Log("DifficultyScreen Play currentModule.id " + CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.id);

            // With the assistant on, the campaign comes from the current module. A module without
            // an assistant campaign only logs an error, and the game still starts with a null
            // campaign. With the assistant off, the campaign is cleared explicitly.
            if (parameters.assistant)
            {
                parameters.campaign = CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.assistantCampaign;
                if (parameters.campaign == null)
                {
                    Debug.LogError("Module doesn't have assistant campaign: " + CachedManagerBehaviour<GameModuleRepository>.instance.currentModule);
                }
                else
                {
                    Debug.Log("Assistant activated: " + parameters.campaign);
                }
            }
            else
            {
                parameters.campaign = null;
            }
            
            // The analytics call is skipped when no analytics manager instance is present.
            if (CachedManagerBehaviour<AnalyticsManager>.instance)
            {
                CachedManagerBehaviour<AnalyticsManager>.instance.StartingNewGame(gameMode, _optionsUi.currentPreset, parameters.size, parameters.regionSize);
            }

            // This is a new list, filled from the option selections as string/int pairs, and
            // passed to PrepareGame alongside the parameter objects.
            List<KeyValuePair<string, int>> otherOptions = new List<KeyValuePair<string, int>>();
            otherOptions.AddRange(_optionsUi.GetOptionSelections());

            // Built from the module's standard composition, which BuildWorldParameters placed in
            // parameters.composition.
            WGUserSpecification wgUserSpecification = BuildWGUserSpecification(parameters.composition);

            DumpSelectedOptionsToLog();

            // PrepareGame must receive everything before StartGame is called. The last argument is
            // true only when creating a scenario.
            CachedManagerBehaviour<MainMenu>.instance.PrepareGame(CachedManagerBehaviour<GameModuleRepository>.instance.currentModule, parameters, difficulty, wgUserSpecification, otherOptions, gameMode == GameMode.SCENARIO_CREATE);
            
            CachedManagerBehaviour<MainMenu>.instance.StartGame();
        }

        /// <summary>
        /// Reads each world setting from its option. The map size is read once and used both as
        /// size and as input to the AI count.
        /// </summary>
        private WorldParameters BuildWorldParameters()
        {
            int mapSize = _optionsUi.GetOptionValue<int>(_options.mapSize.id);
            Debug.Log("Building world parameters for game mode: " + gameMode);

            // The AI count is non-zero only in CAREER, where the selected AINumberGenerator
            // derives it from the map size. The assistant is true only when the option exists and
            // is on, so a missing option counts as off. regionSize is always 1.
            return new WorldParameters
            {
                composition = CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.standardComposition,

                enableStaticBatching = _optionsUi.GetOptionValue<bool>(_options.staticBatching.id),
                lane = _optionsUi.GetOptionValue<DriveLaneSide>(_options.roadOrientation.id),

                regionSize = 1f,

                seed = GetSeed(),
                size = mapSize,
                
                aiCount = gameMode == GameMode.CAREER?
                    _optionsUi.GetOptionValue<AINumberGenerator>(_options.aiNumber.id).GetAICount(mapSize) : 0,

                assistant = _optionsUi.TryGetOptionValue<bool>(_options.assistant.id, out bool assistantOn) && assistantOn,

                settlementNames = _optionsUi.GetOptionValue<SettlementNameList>(_options.settlementNames.id),
                aiNames = _optionsUi.GetOptionValue<AiPlayerNameList>(_options.aiNames.id),

                regions = gameMode == GameMode.CAREER,
                endGame = gameMode == GameMode.CAREER,
                techTree = gameMode == GameMode.CAREER,

                enableAchievements = gameMode == GameMode.CAREER,

                riverCount = _optionsUi.GetOptionValue<int>(_options.rivers.id)
            };
        }

        /// <summary>
        /// Pollution intensity comes from the first entry of pollutionIntensities whose name is
        /// found as a NewGameOption asset in GameData. If no entry is found, an empty id is
        /// requested. The map-size pollution factor is read with the selected map-size index as the
        /// second argument, so it follows the map-size choice. For example, an intensity of 1.5
        /// with a factor of 0.8 gives 1.2.
        /// </summary>
        private DifficultyParameters BuildDifficultyParameters()
        {
            WorldEventDifficultyValue eventDifficultyValue = _optionsUi.GetOptionValue<WorldEventDifficultyValue>(_options.eventDifficulty.id);
            PollutionIntensity pollutionIntensity = _optionsUi.GetOptionValue<PollutionIntensity>(_options.pollutionIntensities
                .FirstOrDefault(o => GameData.instance.TryGetAsset(o.name, out NewGameOption _))?.id ?? "");
            
            // Help buttons and spawn help are always on. The loan is 0 outside CAREER, and
            // infiniteMoney is true only in FREEPLAY.
            return new DifficultyParameters
            {
                dispatch = _optionsUi.GetOptionValue<float>(_options.dispatch.id),
                eventChanceModifier = eventDifficultyValue.chanceModifier,
                eventDifficulty = eventDifficultyValue.effect,
                infiniteResources = _optionsUi.GetOptionValue<bool>(_options.infiniteResources.id),
                loan = gameMode == GameMode.CAREER ? _optionsUi.GetOptionValue<float>(_options.startingLoan.id) : 0f,
                pollutionFalloff = pollutionIntensity.falloff,
                pollutionIntensity = pollutionIntensity.intensity * _optionsUi.GetOptionValue<float>(_options.mapSizePollutionIntensity.id, _optionsUi.ReadOptionIndex(_options.mapSize.id)),
                prices = _optionsUi.GetOptionValue<float>(_options.prices.id),
                resourceDifficultyIndex = _optionsUi.GetOptionValue<int>(_options.resourceFrequency.id),                
                scoreModifier = _optionsUi.ComputeScoreModifier(),

                showHelpButtons = true,
                spawnHelp = true,

                terraforming = _optionsUi.GetOptionValue<bool>(_options.terraforming.id),
                traffic = _optionsUi.GetOptionValue<bool>(_options.traffic.id),
                upkeep = _optionsUi.GetOptionValue<float>(_options.upkeep.id),
                easyChains = _optionsUi.GetOptionValue<bool>(_options.easyChains.id),
                infiniteMoney = gameMode == GameMode.FREEPLAY
            };
        }

        /// <summary>
        /// Only the heightmap is checked. An empty name passes. A named heightmap must load through
        /// the importer, and on failure the error holds the localized invalid-heightmap text. On
        /// success the error is an empty string.
        /// </summary>
        private bool Validate(out string error)
        {
            // Check heightmap
            var heightmap = _optionsUi.GetOptionValue<HeightmapOptionData>(_options.heightmap.id);
            if (!string.IsNullOrEmpty(heightmap.heightmap))
            {
                var texture = _heightmapImporter.LoadTexture(heightmap.heightmap);
                // A null or destroyed texture means the file could not be loaded as an image.
                if (!texture)
                {
                    error = localizations.ui.invalidHeightmap;
                    return false;
                }

                // The texture was loaded only to test the file, so it is freed at once to leave
                // nothing allocated.
                DestroyImmediate(texture);
            }

            error = string.Empty;
            return true;
        }
    }
}
