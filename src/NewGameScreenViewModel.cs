/*
 * Base for new-game screens. It holds the options UI and option list set in the inspector and
 * offers shared helpers: logging every option value, building world-generator overrides from the
 * options, and deriving a seed. Also holds DynamicWorldOption, an indexable option whose values
 * are read at runtime by reflection from game data assets instead of its serialized values array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BelnoTor
{
    public class NewGameScreenViewModel : MonoBehaviour
    {
        [SerializeField, NonLocalizedField]
        protected ConfigurableOptionsUI _optionsUi;
        [SerializeField]
        protected NewGameOptionList _options;
        
        [SerializeField]
        private bool _dumpOptionValuesToLog = true;

        /// <summary>
        /// Importer shared by subclasses, for example to test-load a heightmap during validation.
        /// </summary>
        protected readonly HeightmapImporter _heightmapImporter = new HeightmapImporter();

        /// <summary>
        /// When enabled, writes a single log entry that lists each option id with its debug value,
        /// between begin and end lines naming the game mode.
        /// </summary>
        protected void DumpSelectedOptionsToLog()
        {
            if (!_dumpOptionValuesToLog)
            {
                return;
            }

            var str = new StringBuilder();
            str.AppendLine("----------- Begin " + _optionsUi.gameMode.name + " New Game Options ----------");
            foreach (var option in _optionsUi.GetOptions())
            {
                var value = _optionsUi.GetOptionDebugValue(option.id);
                str.AppendLine(option.id + " : " + value);
            }
            str.AppendLine("----------- End " + _optionsUi.gameMode.name + " New Game Options ----------");
            
            Debug.Log(str.ToString());
        }

        /// <summary>
        /// Most overrides are registered only when their option exists in the UI. The ruins
        /// override is always registered and checks its options inside. Every lambda reads option
        /// values when the override runs, not at registration. Lakes and terrain flatness each
        /// register a separate override for BaseLandWGOperation.
        /// </summary>
        protected WGUserSpecification BuildWGUserSpecification(WGComposition composition)
        {
            var spec = new WGUserSpecification(composition);

            if (_optionsUi.HasOption(_options.lakes.id))
            {
                spec.RegisterOverride<BaseLandWGOperation>(operation =>
                {
                    var op = (BaseLandWGOperation)operation;
                    float value = _optionsUi.GetOptionValue<float>(_options.lakes.id);
                    // A negative lakes value is raised to 0. A value of 0 sets the threshold to 1
                    // and leaves frequency untouched. Any other value scales frequency, so 1.5
                    // turns a frequency of 2 into 3.
                    value = Mathf.Max(value, 0f);
                    if(Mathf.Approximately(value, 0f))
                    {
                        op.lakesFeature.threshold = 1f;
                        return;
                    }
                    op.lakesFeature.frequency = op.lakesFeature.frequency * value;
                });
            }

            if (_optionsUi.HasOption(_options.smoothing.id))
            {
                spec.RegisterOverride<SmoothWGOperation>(operation =>
                {
                    var op = (SmoothWGOperation)operation;
                    op.passes = _optionsUi.GetOptionValue<int>(_options.smoothing.id);
                });
            }

            // These two flags are computed once here and captured by the lambda, so it touches
            // only the properties whose options exist.
            bool hasCoastalAmount = _optionsUi.HasOption(_options.coastAmount.id);
            bool hasCoastalRoughness = _optionsUi.HasOption(_options.coastalRoughness.id);
            if (hasCoastalAmount || hasCoastalRoughness)
            {
                spec.RegisterOverride<CoastlinesWGOperation>(operation =>
                {
                    var op = (CoastlinesWGOperation)operation;
                    if (hasCoastalAmount)
                    {
                        int coastAmount = _optionsUi.GetOptionValue<int>(_options.coastAmount.id);
                        // With the assistant on, the coast amount is capped at 3, so 5 becomes 3.
                        // The int is then cast directly to the CoastAmount enum.
                        if (coastAmount > 3 && _optionsUi.HasOption(_options.assistant.id) && _optionsUi.GetOptionValue<bool>(_options.assistant.id))
                        {
                            coastAmount = 3;
                            Debug.Log("Reducing coast amount to : " + coastAmount + ", because assistant is active");
                        }
                        op.coastAmount = (CoastlinesWGOperation.CoastAmount)coastAmount;
                    }
                    if (hasCoastalRoughness)
                    {
                        op.coastRoughness = _optionsUi.GetOptionValue<float>(_options.coastalRoughness.id);
                    }
                    return;
                });
            }

            if (_optionsUi.HasOption(_options.terrainFlatness.id))
            {
                spec.RegisterOverride<BaseLandWGOperation>(operation =>
                {
                    var op = (BaseLandWGOperation)operation;
                    // One factor scales both hills and mountains amplitude, so 0.5 halves both.
                    float terrainFlatness = _optionsUi.GetOptionValue<float>(_options.terrainFlatness.id);
                    op.hillsFeature.amplitude = op.hillsFeature.amplitude * terrainFlatness;
                    op.mountainsFeature.amplitude = op.mountainsFeature.amplitude * terrainFlatness;
                });
            }

            if (_optionsUi.HasOption(_options.riverFrequency.id))
            {
                spec.RegisterOverride<RiverWGOperation>(operation =>
                {
                    var op = (RiverWGOperation)operation;
                    // Straightness is one minus the option value, so 0.25 gives 0.75.
                    op.straightness = 1f - _optionsUi.GetOptionValue<float>(_options.riverFrequency.id);
                });
            }
            
            if (_optionsUi.HasOption(_options.heightmap.id))
            {
                spec.RegisterOverride<ImportHeightmapWGOperation>(operation =>
                {
                    var op = (ImportHeightmapWGOperation)operation;
                    // Copies the name and water level stored in HeightmapOptionData by the
                    // heightmap selection view model.
                    var heightmap = _optionsUi.GetOptionValue<HeightmapOptionData>(_options.heightmap.id);
                    op.textureName = heightmap.heightmap;
                    op.waterLevel = heightmap.waterLevel;
                });
            }

            if (_optionsUi.HasOption(_options.resourceAmounts.id))
            {
                spec.RegisterOverride<ResourcesWGOperation>(operation =>
                {
                    var op = (ResourcesWGOperation)operation;
                    op.amountIndex = _optionsUi.GetOptionValue<int>(_options.resourceAmounts.id);
                });
            }

            // Both ruins indexes reuse the resource-amount and resource-frequency option values,
            // each only when that option exists.
            spec.RegisterOverride<RuinsWGOperation>(operation =>
            {
                var op = (RuinsWGOperation)operation;
                if (_optionsUi.HasOption(_options.resourceAmounts.id))
                {
                    op.ruinRegionRatioIndex = _optionsUi.GetOptionValue<int>(_options.resourceAmounts.id);
                }

                if (_optionsUi.HasOption(_options.resourceFrequency.id))
                {
                    op.blockNumberIndex = _optionsUi.GetOptionValue<int>(_options.resourceFrequency.id);
                }
            });

            return spec;
        }

        /// <summary>
        /// If the seed option exists, numeric text is used as is, so "1234" gives 1234, and any
        /// other text gives the absolute value of its hash. Without the option the seed is the
        /// absolute tick count, which differs from call to call.
        /// </summary>
        protected int GetSeed()
        {
            if (_optionsUi.TryGetOptionValue<string>(_options.seed.id, out string seedText))
            {
                int seed;
                if (!int.TryParse(seedText, out seed))
                {
                    return Mathf.Abs(seedText.GetHashCode());
                }

                return seed;
            }
            else
            {
                return Mathf.Abs(Environment.TickCount);
            }
        }
    }

    #region Dynamic New Game Options (requires external parsing)
    /// <summary>
    /// Values come from the game data assets of the type named by typeFullName, and the serialized
    /// values array is ignored. Initialize must run before GetValueNames or GetValue return
    /// anything.
    /// </summary>
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/dynamic")]
    public class DynamicWorldOption : NewGameOptionIndexable<UnityEngine.Object>, IDynamicNewGameOption
    {
        [Header("Dynamic World Option (\"Values\" will be ignored)")]
        [NonLocalizedField]
        public string typeFullName;
        
        [NonLocalizedField]
        public string nameField;
        [NonLocalizedField]
        public string uiOrderField;
        
        [NonLocalizedField]
        private List<string>            _assetNames = new List<string>();
        private List<UnityEngine.Object> _assets     = new List<UnityEngine.Object>();
        
        /// <summary>
        /// Rebuilds both lists from scratch. An unknown type logs an error and leaves them empty.
        /// Assets are sorted by the int field, or failing that the int property, named by
        /// uiOrderField, with the field checked first. Names are kept in the same order, so name i
        /// always belongs to asset i.
        /// </summary>
        public void Initialize()
        {
            _assets.Clear();
            _assetNames.Clear();

            var assetsType = ReflectionHelper.GetTypeFast(typeFullName);

            if (assetsType == null)
            {
                Debug.LogError("Cannot find dynamic option type '" + typeFullName + "'.");
                return;
            }

            _assets.AddRange(GameData.instance.GetAssetsRO(assetsType));

            if (_assets.Count > 0)
            {
                // Looked up on the first asset's runtime type and then applied to every asset, so
                // all assets need that member, holding an int.
                var uiOrderField = _assets[0].GetType().GetField(this.uiOrderField);
                var uiOrderProperty = _assets[0].GetType().GetProperty(this.uiOrderField);

                if (uiOrderField != null)
                {
                    _assets.Sort((x, y) =>((int) uiOrderField.GetValue(x)).CompareTo((int) uiOrderField.GetValue(y)));
                }
                else if (uiOrderProperty != null)
                {
                    _assets.Sort((x, y) =>((int) uiOrderProperty.GetValue(x)).CompareTo(( int) uiOrderProperty.GetValue(y)));
                }
                else
                {
                    _assets.Sort();
                }
            }
            
            var nameField = assetsType.GetField(this.nameField);
            // Uses the field named by nameField when the asset type has one, otherwise the asset's
            // own name. Each value must be a string for the Cast to succeed.
            _assetNames.AddRange(_assets.Select(x => nameField?.GetValue(x) ?? x.name).Cast<string>());
        }

        public void Dispose()
        {
            _assets.Clear();
            _assetNames.Clear();
        }

        public override IEnumerable<string> GetValueNames()
        {
            return _assetNames;
        }

        /// <summary>
        /// Indexes the runtime asset list directly, without the clamping done by the base GetValue.
        /// </summary>
        public override UnityEngine.Object GetValue(int index)
        {
            return _assets[index];
        }
    }
    #endregion
}
