/*
 * A lazily created, scene-persistent singleton that serves localized strings from two
 * case-insensitive dictionaries: the selected language and a fallback language asset named by
 * FALLBACK_LANGUAGE, which is loaded once. Lookups try the current language first, then the
 * fallback, then the caller's value. Loading a language fills its dictionary from every
 * LanguageData asset for that language in ascending priority, then raises languageChanged followed
 * by lateLanguageChanged. If no language has been chosen yet, the first one in the list is loaded
 * on the first lookup.
 */
namespace BelnoTor
{
    using UnityEngine;
    using System;
    using System.Linq;
    using System.Collections.Generic;

    public class I18n : MonoBehaviour
    {
        private const string FALLBACK_LANGUAGE = "lang_en-US";

        private static I18n _instance;
        /// <summary>
        /// Set once the instance is destroyed and never cleared, so after that the instance getter
        /// returns null instead of creating a new object.
        /// </summary>
        private static bool _quittingApp;

        private Dictionary<string, string> _fallbackKeyValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _currentLanguageKeyValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private List<Language> languages;
        private Language _currentLanguage;

        public static I18n instance
        {
            get
            {
                if (_quittingApp)
                {
                    return null;
                }
                // Unity's bool conversion also treats a destroyed instance as missing here.
                if (!_instance)
                {
                    GameObject go = new GameObject("_I18n_");
                    _instance = go.AddComponent<I18n>();
                    DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }

        public static ReadOnlyList<Language> GetLanguages()
        {
            return new ReadOnlyList<Language>(instance.languages);
        }

        public static void LoadLanguage(Language language, bool forceLoadingLanguage = false)
        {
            instance._LoadLanguage(language, forceLoadingLanguage);
        }

        public static string Get(string key, string fallbackValue = null)
        {
            return instance._Get(key, fallbackValue);
        }

        public Language currentLanguage
        {
            get
            {
                return _currentLanguage;
            }
        }

        public event Action<Language> languageChanged;
        public event Action<Language> lateLanguageChanged;

        public void Awake()
        {
            // Awake runs inside the AddComponent call in the getter, so the language list is
            // filled before the instance is returned. A second I18n already present makes this
            // throw.
            if (FindObjectsOfType<I18n>().Length > 1)
            {
                throw new InvalidOperationException("Duplicated I18n instance found! This object should _NOT_ be added to any scene.");
            }

            languages = GameData.instance.GetAssets<Language>();
        }

        private void OnDestroy()
        {
            _quittingApp = true;
            _instance = null;
        }

        private void _LoadLanguage(Language language, bool forceLoadingLanguage = false)
        {
            // The fallback is loaded even when the requested language is already current, because
            // LoadFallbackLanguage returns early once its dictionary holds entries.
            LoadFallbackLanguage();

            Debug.LogFormat("Loading language: {0}.", language.keycode);
            // Languages are compared as asset references: picking the current language again does
            // nothing and raises no events unless forced.
            if (!forceLoadingLanguage && currentLanguage == language)
            {
                Debug.LogFormat("Language {0} already loaded.", language.keycode);
                return;
            }

            _currentLanguage = language;
            LoadLanguageKeyValue(_currentLanguage, _currentLanguageKeyValue);

            // lateLanguageChanged fires only after every languageChanged handler has run, so its
            // handlers see the state those handlers left behind.
            languageChanged?.Invoke(_currentLanguage);
            lateLanguageChanged?.Invoke(_currentLanguage);
        }
        private void LoadFallbackLanguage()
        {
            // A fallback that is missing or has no keys leaves the dictionary empty, so the load
            // is tried again on every language change.
            if (_fallbackKeyValue.Count > 0)
            {
                return;
            }

            Language fallbackLanguage = GameData.instance.GetAsset<Language>(FALLBACK_LANGUAGE);

            if (fallbackLanguage == null)
            {
                Debug.LogError("Could not load fallback language 'lang_en-US'.");
                return;
            }

            Debug.Log("Loading fallback language 'lang_en-US'.");
            LoadLanguageKeyValue(fallbackLanguage, _fallbackKeyValue);
        }
        private void LoadLanguageKeyValue(Language language, Dictionary<string, string> data)
        {
            data.Clear();

            var gameData = GameData.instance;
            var languageDatasRO = gameData.GetAssetsRO(typeof(LanguageData));
            // OrderBy is ascending: with priorities 0 and 5, the priority-5 data is written last
            // and replaces the priority-0 values for the same keys.
            var languageDatas = languageDatasRO
                .Cast<LanguageData>()
                .Where(d => d.language == language)
                .OrderBy(d => d.priority);

            foreach (var l in languageDatas)
            {
                foreach (var keyPair in l.keys)
                {
                    data[keyPair.key] = keyPair.value;
                }
            }
        }
        private string _Get(string key, string fallbackValue)
        {
            // Requires at least one entry in languages.
            if (!_currentLanguage)
            {
                _LoadLanguage(languages[0]);
            }

            string value;

            if (!_currentLanguageKeyValue.TryGetValue(key, out value))
            {
                if (!_fallbackKeyValue.TryGetValue(key, out value))
                {
                    value = fallbackValue;
                }
            }

            return value;
        }

        public void EnableStringLengthDebugging(LocalizationLengthPatternTable lengthTable)
        {
            // ensure a language is loaded
            if (!_currentLanguage)
            {
                _LoadLanguage(languages[0]);
            }

            // it is needed to create a new dictionary before doing the mutation
            // otherwise we would be mutating a collection being enumerated
            var newDictionary = new Dictionary<string, string>(instance._currentLanguageKeyValue);
            foreach (var pair in instance._currentLanguageKeyValue)
            {
                // default to 2 so it does not break the language (e.g. {x})
                int length;
                // Example: a matching pattern with length 6 gives "@XXXX@". With no table, no
                // match, or a length below 2, the value is "@@".
                if (lengthTable == null || !lengthTable.TryGetLength(pair.Key, out length) || length < 2)
                {
                    length = 2;
                }

                var value = "@" + string.Empty.PadRight(length - 2, 'X') + "@";
                newDictionary[pair.Key] = value;
            }

            // Only the current language's dictionary is replaced, so keys found only in the
            // fallback still show real text. A forced or different language load clears this
            // dictionary and refills it from data.
            _currentLanguageKeyValue = newDictionary;
        }
    }
}
