/*
 * Builds and drives a new-game options screen from option assets loaded through GameData.
 * Bootstrap loads the preset tables and the options, keeps those tagged by a tag group, sorts
 * them, and creates one control per option. Selected indices live in PlayerPrefs for remembered
 * options and in memory otherwise, and are always reached by id through _idToUi, so every read or
 * write needs Bootstrap to have run first. Each frame, Update turns a changed preset selection
 * into writes of that preset's indices; otherwise it recomputes the score modifier and drops to
 * the last preset when a control no longer matches. Tag groups act as pages, and NextCategory and
 * PreviousCategory choose which options are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
    /// <summary>
    /// Subclasses supply GetDescription and may override how options are filtered, shown, created
    /// and seeded. The instance itself is handed to each expandable view model at creation, so
    /// those views read and write values through this repository.
    /// </summary>
    public abstract class ConfigurableOptionsUI : OptionsUI, IOptionUIValueRepository
    {
        /// <summary>
        /// One page of the screen: options carrying tag are shown while this group is current, with
        /// name as the page heading.
        /// </summary>
        [Serializable, LocalizedType]
        public class TagGroup
        {
            public string name;
            public NewGameOptionTag tag;
        }
        
        /// <summary>
        /// Shared by the action buttons of every expandable option, so only one expandable panel is
        /// toggled on at a time.
        /// </summary>
        public ToggleGroup activeActionsToggleGroup;
        /// <summary>
        /// Parent transform under which each expandable view model is instantiated.
        /// </summary>
        public Transform expandablesParent;

        [GameDataObjectProperty(typeof(GameMode))]
        public GameMode gameMode;
        
        /// <summary>
        /// Ordered pages: the order sets the navigation, and index 0 is shown first. The array must
        /// hold at least one entry, because currentTag and currentCategoryName index it directly.
        /// </summary>
        public TagGroup[] tagGroups;

        // data
        public float minScore = 0.05f;
        
        /// <summary>
        /// Options from the last Bootstrap, filtered and sorted by uiOrdering; preset application
        /// and score computation also walk this list.
        /// </summary>
        protected List<NewGameOption> optionList = new List<NewGameOption>();
        /// <summary>
        /// Keyed by option id, it pairs each option asset with its control; index reads and writes
        /// look the id up here first, so an id missing here logs an error and reads as -1.
        /// </summary>
        protected Dictionary<string, KeyValuePair<NewGameOption, OptionUI>> _idToUi;

        /// <summary>
        /// Selected indices of options that are not remembered, held only in memory.
        /// </summary>
        private Dictionary<string, int> _cachedIndices = new Dictionary<string, int>();
        /// <summary>
        /// Current values of generic options and of values set through SetOptionValue, filled
        /// lazily on first read.
        /// </summary>
        private Dictionary<string, object> _cachedOptionValues = new Dictionary<string, object>();
        /// <summary>
        /// One view model per expandable option, destroyed and rebuilt on each Bootstrap.
        /// </summary>
        private Dictionary<IScenarioOptionExpandable, INewGameOptionExpandableViewModel> _expandables = new Dictionary<IScenarioOptionExpandable, INewGameOptionExpandableViewModel>();
        /// <summary>
        /// Presets in sorted order, each with its option-to-index table; a preset's position in
        /// this list is its selection index.
        /// </summary>
        private List<KeyValuePair<Preset, Dictionary<INewGameOptionIndexable, int>>> _presetValues = new List<KeyValuePair<Preset, Dictionary<INewGameOptionIndexable, int>>>();

        /// <summary>
        /// Index into tagGroups of the page being shown; starts at 0.
        /// </summary>
        private int currentTagGroupIndex;
        /// <summary>
        /// Stays -1 until Update first reads the preset control, then holds the preset index last
        /// applied.
        /// </summary>
        private int _currentPreset = -1;
        /// <summary>
        /// Refreshed each frame by Update, except on a frame where a preset was just applied.
        /// </summary>
        private float _scoreModifier;
        
        public int currentPreset => _currentPreset;
        
        /// <summary>
        /// True while a later tag group exists; with 3 groups it is true at indices 0 and 1 only.
        /// </summary>
        public bool hasNextCategory => currentTagGroupIndex < tagGroups.Length - 1;
        public string nextCategoryName => hasNextCategory ? tagGroups[currentTagGroupIndex + 1].name : "";

        public bool hasPreviousCategory => currentTagGroupIndex > 0;

        public NewGameOptionTag currentTag => tagGroups[currentTagGroupIndex].tag;

        [UsedImplicitly]
        public string currentCategoryName => tagGroups[currentTagGroupIndex].name;

        public IEnumerable<NewGameOption> GetOptions() => optionList;
        protected abstract OptionDescriptionModel GetDescription(NewGameOption option);

        [UsedImplicitly]
        public string scoreModifierFormatted => $"{_scoreModifier * 100f:0.#}%";

        /// <summary>
        /// Stored index of the option with id "preset", kept in the same storage as every other
        /// option index.
        /// </summary>
        private int preset
        {
            get { return ReadOptionIndex("preset"); }
            set { WriteOptionIndex("preset", value); }
        }

        /// <summary>
        /// Requires an option registered with id "preset", because the indexer throws otherwise.
        /// When the preset selection changes, it is written and applied and the frame ends there,
        /// so the score and validation run on the next frame.
        /// </summary>
        public virtual void Update()
        {
            if (_idToUi["preset"].Value is EnumOptionUI ui && ui)
            {
                // The control's selection is copied into storage every frame, so storage follows
                // the UI rather than the reverse.
                preset = ui.selectionControl.value;

                if (_currentPreset != preset)
                {
                    _currentPreset = preset;
                    ApplyPreset();
                    return;
                }
            }

            _scoreModifier = ComputeScoreModifier();
            ValidatePreset();
        }
        
        /// <summary>
        /// Starts at 1 and adds, for each difficulty option that is not hidden and has score
        /// modifiers, the modifier at its control's selection, then floors the sum at minScore.
        /// Options on other pages still count, since only hidden is checked. Example: selections
        /// worth -0.25 and +0.1 give 0.85, shown as "85%"; -0.6 and -0.5 give -0.1, which is raised
        /// to the default minScore of 0.05.
        /// </summary>
        public float ComputeScoreModifier()
        {
            var mod = 1f;
            
            foreach (var difficultyOption in optionList.OfType<DifficultyOption>())
            {
                if (difficultyOption.hidden || difficultyOption.scoreModifiers.Length == 0) continue;

                if (_idToUi[difficultyOption.id].Value is EnumOptionUI enumUI && enumUI)
                {
                    var index = enumUI.selectionControl.value;
                    
                    try
                    {
                        // A selection outside the modifier array throws here, and that option is
                        // then left out of the sum.
                        mod += difficultyOption.scoreModifiers[index];
                    }
                    catch (Exception _) { /* index is no longer in sync with option, throw away */ }
                }
            }

            return Mathf.Max(minScore, mod);
        }

        /// <summary>
        /// The order of steps matters: preset tables load first, old expandable views are destroyed
        /// before new ones are made, and _idToUi is replaced before InitializeOption, which
        /// registers each option there and reads its stored index through it.
        /// </summary>
        public override void Bootstrap()
        {
            ImportPresetValues();
            
            _expandables.ForEach(e => Destroy(e.Value.gameObject));
            _expandables.Clear();
            
            optionList.Clear();
            GameData.instance.GetAssets(optionList);
            
            // Keeps only options tagged by some tag group, then sorts them ascending by uiOrdering
            // so controls are created in that order.
            optionList.RemoveAll(o => !IsValidOption(o));
            optionList.Sort((lhs, rhs) => lhs.uiOrdering.CompareTo(rhs.uiOrdering));

            _idToUi = new Dictionary<string, KeyValuePair<NewGameOption, OptionUI>>();

            foreach (var option in optionList)
                InitializeOption(option);
        }

        /// <summary>
        /// For each preset in Preset.CompareTo order, builds a table mapping options to indices
        /// from every PresetValue asset that points at that preset. If two PresetValues name the
        /// same preset and option, the one met later wins. A preset with no PresetValues gets an
        /// empty table.
        /// </summary>
        private void ImportPresetValues()
        {
            _presetValues.Clear();

            List<PresetValue> presetValues = GameData.instance.GetAssets<PresetValue>();
            List<Preset> presets = GameData.instance.GetAssets<Preset>();
            presets.Sort();
            
            foreach (var preset in presets)
            {
                var presetValueDict = new Dictionary<INewGameOptionIndexable, int>();

                foreach (var presetValue in presetValues)
                {
                    if (presetValue.preset == preset)
                    {
                        presetValueDict[presetValue.option] = presetValue.valueIndex;
                    }
                }
                
                _presetValues.Add(new KeyValuePair<Preset, Dictionary<INewGameOptionIndexable, int>>(preset, presetValueDict));
            }

            // Both lists go back to ListPool once their contents have been copied into the tables.
            ListPool<PresetValue>.Return(presetValues);
            ListPool<Preset>.Return(presets);
        }

        /// <summary>
        /// An out-of-range index, including the default -1, falls back to _currentPreset. Only
        /// options that are visible on the current page and implement INewGameOptionIndexable take
        /// the preset's index. Options the preset does not list, and entries with negative indices,
        /// keep their stored values.
        /// </summary>
        private void ApplyPreset(int presetIndex = -1)
        {
            if (presetIndex < 0 || presetIndex >= _presetValues.Count)
                presetIndex = _currentPreset;
            
            var presetValuePair = _presetValues[presetIndex];

            // A preset with no values changes nothing and skips the UI sync, which leaves the
            // user's manual edits in place.
            if (presetValuePair.Value.Count <= 0) return; // empty preset
            
            foreach (var indexable in optionList.Where(IsVisible).OfType<INewGameOptionIndexable>())
            {
                if (presetIndex >= _presetValues.Count || !presetValuePair.Value.TryGetValue(indexable, out var index) || index < 0) 
                    continue;

                WriteOptionIndex(indexable.id, index);
            }
            
            // Runs once, after every index has been written.
            SyncLogicToUI();
        }
        
        /// <summary>
        /// Compares each visible indexable option's control against the active preset's index, and
        /// on the first mismatch selects the last preset in both storage and the preset control.
        /// _currentPreset is left unchanged, so the next Update sees a new selection and applies
        /// the last preset; if that preset's table is empty, the user's edits stay as they are.
        /// </summary>
        private void ValidatePreset()
        {
            if (_currentPreset < 0 || _currentPreset >= _presetValues.Count)
                return;
            
            foreach (var indexable in optionList.Where(IsVisible).OfType<INewGameOptionIndexable>())
            {
                var (key, valueDict) = _presetValues[_currentPreset];
                // Options the preset does not list, or lists with a negative index, never count as
                // a mismatch.
                if (valueDict.TryGetValue(indexable, out var valueIndex) && valueIndex >= 0 && _idToUi.TryGetValue(indexable.id, out var uiPair))
                {
                    if (uiPair.Value is EnumOptionUI ui && ui &&
                        ui.selectionControl.value != valueIndex)
                    {
                        preset = _presetValues.Count-1;
                        ((EnumOptionUI)_idToUi["preset"].Value).selectionControl.value = preset;
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows each registered control only if its option is visible on the current page.
        /// </summary>
        public void UpdateVisibility()
        {
            foreach (var (option, ui) in _idToUi.Values)
            {
                bool visible = IsVisible(option);

                // NOTE: Extreme edge case when a button is visible and is selected but then in another category it's set to invisible
                // When the category is changed back the button stays selectable
                if (option is IScenarioOptionExpandable && ui is ActionOptionUI actionUI)
                {
                    if (actionUI.toggle.isOn && !visible)
                        actionUI.toggle.isOn = false;
                }

                ui.gameObject.SetActive(visible);
            }
        }
        
        /// <summary>
        /// An option survives Bootstrap when any of its tags equals the tag of any tag group.
        /// </summary>
        protected virtual bool IsValidOption(NewGameOption option) => option.tags.Any(t => tagGroups.Any(g => g.tag == t));

        /// <summary>
        /// An option is visible when it is not hidden and carries the current page's tag; an option
        /// with several tags appears on several pages.
        /// </summary>
        protected virtual bool IsVisible(NewGameOption option) =>
            !option.hidden && option.tags.Contains(currentTag);

        /// <summary>
        /// Dynamic options build their value lists first, so the names exist for SetEnumValues
        /// below. The option is registered in _idToUi before any index is read, because
        /// ReadOptionIndex looks the id up there. One branch binds the control's getter and setter,
        /// depending on whether the option is indexable, expandable or generic; any other type is
        /// logged and left unbound.
        /// </summary>
        protected virtual void InitializeOption(NewGameOption option)
        {
            if (option is IDynamicNewGameOption dynamicOption)
                dynamicOption.Initialize();

            var description = GetDescription(option);
            var ui = CreateOption(option);
            RegisterDescription(ui, description);

            options.Add(ui);
            _idToUi[option.id] = new KeyValuePair<NewGameOption, OptionUI>(option, ui);
            
            if (option is NewGameOptionIndexable indexableOption)
            {
                // -1 means nothing is stored yet, so the initial index is written once, and a
                // remembered choice survives later bootstraps.
                if (ReadOptionIndex(option.id) < 0) // first time load
                    WriteOptionIndex(option.id, GetInitialIndex(indexableOption));
                
                if (ui is EnumOptionUI enumUI && enumUI)
                {
                    // Reads and writes go straight to index storage, so the control and
                    // ReadOptionIndex share one value.
                    ui.Initialize(() => ReadOptionIndex(option.id), value => WriteOptionIndex(option.id, (int)value), option.displayName);
                    enumUI.SetEnumValues(indexableOption.GetValueNames().ToArray());
                }
            }
            else if (option is IScenarioOptionExpandable expandableOption)
            {
                // Each expandable option gets its own view model, which is given the option id and
                // this repository and starts hidden.
                var expandable = Instantiate(expandableOption.GetExpandableViewModelPrefab().gameObject, expandablesParent).GetComponent<INewGameOptionExpandableViewModel>();
                expandable.Initialize(option.id, this);
                expandable.gameObject.SetActive(false);

                _expandables.Add(expandableOption, expandable);
                
                // The toggle state is the view model's active state. Turning it on also makes the
                // option's description the default one, and turning it off removes it again.
                ui.Initialize(() => expandable.gameObject.activeSelf, v =>
                {
                    expandable.gameObject.SetActive((bool) v);

                    if ((bool) v) descriptionController.AddDescriptionDefault(description);
                    else descriptionController.RemoveDescriptionDefault(description);
                }, option.displayName);

                if (ui is ActionOptionUI actionUi && actionUi)
                {
                    actionUi.SetButtonText(expandableOption.buttonText);
                    actionUi.SetToggleGroup(activeActionsToggleGroup);
                }
            }
            else if (option is INewGameOptionGeneric genericOption)
            {
                // The first read stores GetInitialValue in _cachedOptionValues; writes from the
                // control replace only the cached value, not PlayerPrefs.
                ui.Initialize(() =>
                {
                    if (!_cachedOptionValues.TryGetValue(option.id, out var val))
                    {
                        val = GetInitialValue(genericOption);
                        _cachedOptionValues[option.id] = val;
                    }

                    return val;
                }, value => { _cachedOptionValues[option.id] = value; }, option.displayName);
            }
            else
            {
                Debug.LogError($"Unknown option type {option.GetType()}");
            }

            // Visibility is set last, so controls that are not on the current page start hidden.
            ui.gameObject.SetActive(IsVisible(option));
        }

        /// <summary>
        /// The first switch matches concrete types before the second switch matches base types.
        /// DifficultyOption derives from NewGameOptionIndexable, so checking the base types first
        /// would give difficulty options a plain Enum control without score modifiers. Returns null
        /// for types that no case covers.
        /// </summary>
        protected virtual OptionUI CreateOption(NewGameOption option)
        {
            switch (option)
            {
                case NewGameOptionPercentage _:
                    var ui = Create(OptionsUI.OptionType.DynamicPercentage);
                    if (ui is DynamicPercentageOptionUI p && p)
                        p.SetSliderProps(0.01f, 2, 0.05f);
                    return ui;

                case ScenarioOptionSeed seedOption:
                    OptionUI seedUi = Create(OptionsUI.OptionType.Seed);
                    if (seedUi is StringOptionUI seedStringUi && seedStringUi)
                        seedStringUi.field.characterLimit = seedOption.maxSeedLength;
                    return seedUi;

                case NewGameOptionStringArea stringArea:
                    OptionUI stringUi = Create(OptionsUI.OptionType.StringArea);
                    if (stringUi is StringOptionUI areaUi && areaUi)
                        areaUi.field.characterLimit = stringArea.maxLength;

                    return stringUi;
                
                case DifficultyOption difficultyOption:
                    OptionUI enumUi = Create(OptionsUI.OptionType.DifficultyEnum);
                    // The difficulty control keeps the same modifier array, so it can show the
                    // modifier for the current selection.
                    if (enumUi is DifficultyEnumOptionUI difficultyUI)
                        difficultyUI.SetScoreModifiers(difficultyOption.scoreModifiers);
                    return enumUi;

                case NewGameOptionString _:
                    return Create(OptionsUI.OptionType.String);
            }

            switch (option)
            {
                case NewGameOptionIndexable _:
                    return Create(OptionsUI.OptionType.Enum);
                case IScenarioOptionExpandable _:
                    return Create(OptionsUI.OptionType.Action);
            }

            Debug.LogError("Unknown option type.");

            return null;
        }
        
        /// <summary>
        /// Subclasses may override this to change the index written on first load.
        /// </summary>
        protected virtual int GetInitialIndex(INewGameOptionIndexable option)
        {
            return option.initialValueIndex;
        }
        
        protected virtual object GetInitialValue(INewGameOptionGeneric gameOption)
        {
            return gameOption.GetDefaultValueObject();
        }
        
        // OptionUI

        public int ReadOptionIndex(string optionId)
        {
            // Returns -1 for an unknown id, an empty pref key, or no stored value. Remembered
            // options read PlayerPrefs under GetOptionPrefKey; all others read _cachedIndices.
            if (!_idToUi.TryGetValue(optionId, out var option))
            {
                Debug.LogError($"Could not find option with ID: {optionId}");
                return -1;
            }

            if (option.Key.remember)
            {
                string key = GetOptionPrefKey(optionId);
                
                if (string.IsNullOrEmpty(key)) return -1;
                
                return PlayerPrefs.GetInt(key, -1);
            }

            if (!_cachedIndices.TryGetValue(optionId, out var val))
                val = -1;
            
            return val;
        }

        /// <summary>
        /// Mirrors ReadOptionIndex. An unknown id logs and writes nothing, and an empty pref key
        /// drops the write without a log.
        /// </summary>
        protected void WriteOptionIndex(string optionId, int index)
        {
            if (!_idToUi.TryGetValue(optionId, out var option))
            {
                Debug.LogError($"Could not find option with ID: {optionId}");
                return;
            }

            if (option.Key.remember)
            {
                string key = GetOptionPrefKey(optionId);
                
                if (string.IsNullOrEmpty(key)) return;
                
                PlayerPrefs.SetInt(key, index);
            }
            else
                _cachedIndices[optionId] = index;
        }

        public bool HasOption(string name) => _idToUi.ContainsKey(name);

        /// <summary>
        /// Returns false only for an unknown id; a known id returns true even when GetOptionValue
        /// logs and falls back to default.
        /// </summary>
        public bool TryGetOptionValue<T>(string name, out T val)
        {
            if (!HasOption(name))
            {
                val = default(T);
                return false;
            }
            
            val = this.GetOptionValue<T>(name);
            return true;
        }
        
        /// <summary>
        /// Builds a display string without filling the cache. A cached value wins. Otherwise a
        /// generic option takes its default, replaced by the JSON stored in PlayerPrefs when
        /// remembered, and an indexable option takes the value at its stored index, or at
        /// initialValueIndex when none is stored. An unknown id gives an empty string; an option of
        /// neither kind gives null.
        /// </summary>
        public string GetOptionDebugValue(string optionId)
        {
            if (!_idToUi.TryGetValue(optionId, out var pair))
            {
                return "";
            }

            var gameOption = pair.Key;

            // retrieve debug value from option
            if (!_cachedOptionValues.TryGetValue(optionId, out var val))
            {
                switch (gameOption)
                {
                    case INewGameOptionGeneric genericOption:
                        var defaultObject = genericOption.GetDefaultValueObject();

                        if (gameOption.remember)
                        {
                            var valueString = PlayerPrefs.GetString(GetOptionPrefKey(optionId), null);
                            if (valueString != null)
                            {
                                try
                                {
                                    // Parse errors are logged, and the default value is used
                                    // instead.
                                    val = JsonUtility.FromJson(valueString, defaultObject.GetType());
                                }
                                catch (Exception e)
                                {
                                    val = null;
                                    Debug.LogException(e);
                                }
                            }
                        }

                        if (val == null)
                        {
                            val = defaultObject;
                        }

                        break;
                    case INewGameOptionIndexable indexableOption:
                        int index = this.ReadOptionIndex(optionId);

                        val = indexableOption.GetObjectValue(index >= 0 ? index : indexableOption.initialValueIndex);
                        break;
                }
            }

            return val?.ToString();
        }

        /// <summary>
        /// Passes the stored index even for generic options, whose path ignores it. Any exception,
        /// such as values[-1] for an option with nothing stored, is logged, and default(T) is
        /// returned.
        /// </summary>
        public T GetOptionValue<T>(string optionId)
        {
            try
            {
                return this.GetOptionValue<T>(optionId, this.ReadOptionIndex(optionId));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }

        /// <summary>
        /// Resolution order: an enum T with an int-indexed option converts the int to T; any other
        /// indexable option casts its object value; otherwise the cached value is used; otherwise,
        /// for INewGameOptionGeneric&lt;T&gt;, the default is taken, overridden by remembered JSON,
        /// and stored in the cache. A null value, or one not of type T, logs and returns def.
        /// </summary>
        public virtual T GetOptionValue<T>(string optionId, int index, T def = default(T))
        {
            if (!_idToUi.TryGetValue(optionId, out var option))
            {
                Debug.LogError($"Could not find option with id: {optionId}");
                return def;
            }
            
            var gameOption = _idToUi[optionId].Key;

            if (typeof(T).IsEnum && gameOption is INewGameOptionIndexable<int> indexableOption1)
            {
                // Boxing the int and unboxing it as T works when the enum's underlying type is
                // int.
                return (T)(object)indexableOption1.GetValue(index);
            }

            if (gameOption is INewGameOptionIndexable indexableOption2)
            {
                return (T)indexableOption2.GetObjectValue(index);
            }

            if (!_cachedOptionValues.TryGetValue(optionId, out var val))
            {
                // Only a generic option of exactly type T fills the cache; asking an
                // INewGameOptionGeneric<float> for an int logs here, leaves val null, and returns
                // def below.
                if (gameOption is INewGameOptionGeneric<T> genericOption)
                {
                    var defaultValue = genericOption.GetDefaultValue();

                    if (gameOption.remember)
                    {
                        var valueString = PlayerPrefs.GetString(GetOptionPrefKey(optionId), null);
                        if (valueString != null)
                        {
                            try
                            {
                                val = JsonUtility.FromJson(valueString, defaultValue.GetType());
                            }
                            catch (Exception e)
                            {
                                val = null;
                                Debug.LogException(e);
                            }
                        }
                    }

                    if (val == null)
                    {
                        val = defaultValue;
                    }

                    _cachedOptionValues[optionId] = val;
                }
                else
                {
                    Debug.LogError($"No option with provided value of type: {typeof(T)} for id: {optionId}");
                }
            }
            
            if (val == null)
            {
                Debug.LogError($"Value for '{optionId}' is null");
                return def;
            }

            if (!(val is T))
            {
                Debug.LogError($"Value is not of type {typeof(T)} but is of type {val.GetType()}");
                return def;
            }

            return (T) val;
        }

        /// <summary>
        /// Rejects options indexed by T. Otherwise it caches the value and, for remembered options,
        /// also stores it as JSON in PlayerPrefs, where the readers above parse it back. A
        /// serialization error is logged, and the cached value is still set.
        /// </summary>
        public void SetOptionValue<T>(string name, T value)
        {
            if (_idToUi.TryGetValue(name, out var option))
            {
                if (option.Key is INewGameOptionIndexable<T>)
                {
                    Debug.LogError($"Option '{name}' is an enum");
                }
                else
                {
                    if (option.Key.remember)
                    {
                        var key = GetOptionPrefKey(name);

                        try
                        {
                            PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }

                    _cachedOptionValues[name] = value;
                }
            }
            else
            {
                Debug.LogError($"Option with the given '{typeof(T)}' value type with id '{name}' could not be found.");
                return;
            }
        }
        
        // UI Events
        
        public void NextCategory()
        {
            // Moves forward a page only when one exists, then refreshes which controls are shown.
            if (hasNextCategory)
            {
                currentTagGroupIndex++;
                UpdateVisibility();
            }
        }

        public void PreviousCategory()
        {
            if (hasPreviousCategory)
            {
                currentTagGroupIndex--;
                UpdateVisibility();
            }
        }

        // Analytics

        public int GetOptionSelection(string optionId)
        {
            // An unknown id throws from the indexer; a control that is not an enum control reads
            // as 0.
            if (_idToUi[optionId].Value is EnumOptionUI ui)
            {
                return ui.selectionControl.value;
            }

            return 0;
        }

        public IEnumerable<KeyValuePair<string, int>> GetOptionSelections()
        {
            // Lazy sequence over options marked saved that have enum controls, pairing each id
            // with the control's GetValue.
            return _idToUi
                .Where(o => o.Value.Key.saved && o.Value.Value is EnumOptionUI)
                .Select(o => new KeyValuePair<string, int>(o.Key, ((EnumOptionUI) o.Value.Value).GetValue()));
        }
    }
}
