/*
 * Base option asset types for the new-game screen. NewGameOption carries the id, which is the
 * asset name, and display settings. Generic options supply a typed default value, and indexable
 * options map a selected index to a value. Expandable options pair a data type with a view model
 * prefab that reads the current value through a repository given at Initialize. NewGameOptionList
 * gathers the option assets whose ids the screens look up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public class NewGameOption : ScriptableObject
    {
        /// <summary>
        /// The id is the asset name, so renaming the asset changes the key used by every lookup.
        /// </summary>
        public string id
        {
            get { return this.name; }
        }
        public int uiOrdering;
        
        [GameDataObjectProperty(null)]
        public NewGameOptionTag[] tags;

        [Header("Config")]
        public bool hidden;
        public string displayName;
        public bool remember;
        [TextArea]
        public string description;
        /// <summary>
        /// Only saved defaults to true; the other config fields start false or empty.
        /// </summary>
        public bool saved = true;
    }

    /// <summary>
    /// DATA needs a parameterless constructor so GetDefaultValue can create a fresh instance, and
    /// VIEW_MODEL must edit the same DATA type.
    /// </summary>
    public abstract class NewGameOptionExpandable<DATA, VIEW_MODEL> : NewGameOptionGeneric<DATA>, IScenarioOptionExpandable where DATA : new() where VIEW_MODEL : NewGameOptionExpandableViewModel<DATA>
    {
        [SerializeField]
        public VIEW_MODEL viewModelPrefab;

        [SerializeField]
        protected string _buttonText;

        public string buttonText
        {
            get { return _buttonText; }
        }

        public override DATA GetDefaultValue()
        {
            return new DATA();
        }

        /// <summary>
        /// The explicit interface member forwards to the typed method, so interface callers get the
        /// same prefab.
        /// </summary>
        INewGameOptionExpandableViewModel IScenarioOptionExpandable.GetExpandableViewModelPrefab()
        {
            return GetExpandableViewModelPrefab();
        }

        public VIEW_MODEL GetExpandableViewModelPrefab()
        {
            return viewModelPrefab;
        }
    }

    public abstract class NewGameOptionExpandableViewModel<T> : MonoBehaviour, INewGameOptionExpandableViewModel
    {
        private string _optionId;
        private IOptionUIValueRepository _valueRepository;

        GameObject INewGameOptionExpandableViewModel.gameObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Must be called before optionValue is used. It stores the id and repository, then runs
        /// the subclass's own Initialize.
        /// </summary>
        public void Initialize(string optionId, IOptionUIValueRepository valueRepository)
        {
            _optionId = optionId;
            _valueRepository = valueRepository;
            Initialize();
        }

        /// <summary>
        /// Returns default(T) until a repository is supplied. After that, it reads the current
        /// value from the repository on every access.
        /// </summary>
        protected T optionValue
        {
            get
            {
                if (_valueRepository == null)
                {
                    return default;
                }
                else
                {
                    return _valueRepository.GetOptionValue<T>(_optionId);
                }
            }
        }

        protected IOptionUIValueRepository valueRepository => _valueRepository;

        protected abstract void Initialize();
    }

    public class NewGameOptionGeneric : NewGameOption, INewGameOptionGeneric
    {
        public virtual object GetDefaultValueObject()
        {
            return null;
        }
    }

    public class NewGameOptionGeneric<T> : NewGameOptionGeneric, INewGameOptionGeneric<T>
    {
        /// <summary>
        /// Sealed, so subclasses change the default only through the typed GetDefaultValue; value
        /// types are boxed here.
        /// </summary>
        public sealed override object GetDefaultValueObject()
        {
            return GetDefaultValue();
        }

        public virtual T GetDefaultValue()
        {
            return default;
        }
    }

    public abstract class NewGameOptionIndexable : NewGameOption, INewGameOptionIndexable
    {
        public string[] valueNames;
        
        /// <summary>
        /// The FormerlySerializedAs attribute keeps data saved under the old field name
        /// initialValueIndex.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("initialValueIndex")]
        public int _initialValueIndex;

        public int initialValueIndex
        {
            get{ return _initialValueIndex;}
        }
        
        public abstract object GetObjectValue(int index);

        /// <summary>
        /// Virtual, so subclasses such as DynamicWorldOption can supply the names at runtime.
        /// </summary>
        public virtual IEnumerable<string> GetValueNames()
        {
            return valueNames;
        }

    }

    public abstract class NewGameOptionIndexable<T> : NewGameOptionIndexable, INewGameOptionIndexable<T>
    {
        public T[] values;
        
        public override object GetObjectValue(int index)
        {
            return GetValue(index);
        }

        /// <summary>
        /// An out-of-range index logs an error and is then clamped. With three values, 5 returns
        /// values[2] and -1 returns values[0]. The values array must not be empty.
        /// </summary>
        public virtual T GetValue(int index)
        {
            if (index >= values.Length || index < 0)
            {
                UnityEngine.Debug.LogError("Value index is out of bounds.");
            }

            return values[Mathf.Clamp(index, 0, values.Length - 1)];
        }
    }

    /// <summary>
    /// Asset holding the option references whose ids the screens use. pollutionIntensities is an
    /// array from which the difficulty screen picks the first entry found in GameData.
    /// </summary>
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Option List")]
    public class NewGameOptionList : ScriptableObject
    {
        public NewGameOption scenarioId;
        public NewGameOption scenarioName;

        public NewGameOption riverFrequency;

        public NewGameOption resourceAmounts;
        public NewGameOption scenarioDescription;
        public NewGameOption staticBatching;
        public NewGameOption roadOrientation;

        public NewGameOption seed;
        public NewGameOption aiNumber;
        public NewGameOption mapSize;
        public NewGameOption settlementNames;
        
        public NewGameOption techTree;
        public NewGameOption objectives;
        public NewGameOption events;
        public NewGameOption buildings;

        public NewGameOption dispatch;
        
        public NewGameOption eventDifficulty;
        public NewGameOption infiniteResources;        
        public NewGameOption startingLoan;
        public NewGameOption[] pollutionIntensities;
        public NewGameOption mapSizePollutionIntensity;
        public NewGameOption prices;
        public NewGameOption resourceFrequency;
        public NewGameOption terraforming;
        public NewGameOption traffic;
        public NewGameOption upkeep;
        public NewGameOption easyChains;

        public NewGameOption heightmap;
        public NewGameOption assistant;

        public NewGameOption lakes;
        public NewGameOption smoothing;
        public NewGameOption coastAmount;
        public NewGameOption rivers;
        public NewGameOption terrainFlatness;
        public NewGameOption coastalRoughness;
        public NewGameOption aiNames;
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Scenario/Percentage")]
    public class NewGameOptionPercentage : NewGameOptionGeneric<float>
    {
        /// <summary>
        /// Returned as the default by GetDefaultValue.
        /// </summary>
        public float defaultValue;

        public override float GetDefaultValue()
        {
            return defaultValue;
        }
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/String")]
    public class NewGameOptionString : NewGameOptionGeneric<string>
    {
        public string defaultValue;
        public int maxLength;
        public override string GetDefaultValue()
        {
            return defaultValue;
        }
    }

    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/String (Area)")]
    public class NewGameOptionStringArea : NewGameOptionString
    { }

    /// <summary>
    /// Tag asset type for options, referenced through NewGameOption.tags.
    /// </summary>
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Tag")]
    [SavegameGameDataObject(gameDataType = "newGameOptionTag")]
    public class NewGameOptionTag : Tag<NewGameOptionTag>
    { }
}
