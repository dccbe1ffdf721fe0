namespace BelnoTor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Translates a set of objects whenever a language is loaded, through the first of its
    /// localizers that accepts each object, and exports its texts for translation.
    /// </summary>
    public abstract class LocalizationTable : MonoBehaviour
    {
        private List<ILocalizer> _localizers;

        protected abstract void DoLocalize();

        /// <summary>
        /// By default [LocalizedType] objects are localized.
        /// </summary>
        protected virtual void AddLocalizers(List<ILocalizer> localizers)
        {
            localizers.Add(new UnityObjectLocalizer());
        }

        protected abstract IEnumerable<LocalizationTableEntry> GetExportedEntries();

        protected virtual void OnEnable()
        {
            I18n.instance.languageChanged += OnLanguageChanged;
            // Before any language is loaded the texts stay as they are.
            if (I18n.instance.currentLanguage)
            {
                Localize();
            }
        }

        protected virtual void OnDisable()
        {
            // I18n is gone while the application quits.
            if (I18n.instance)
            {
                I18n.instance.languageChanged -= OnLanguageChanged;
            }
        }

        private void OnLanguageChanged(Language language)
        {
            Localize();
        }

        public void Localize()
        {
            InitializeLocalizers();
            DoLocalize();
        }

        protected void InitializeLocalizers()
        {
            if (_localizers == null)
            {
                _localizers = new List<ILocalizer>();
                AddLocalizers(_localizers);
            }
        }

        /// <summary>
        /// The first localizer that accepts target; null if none does.
        /// </summary>
        protected ILocalizer GetLocalizerFor(Object target)
        {
            InitializeLocalizers();
            return _localizers.Find(localizer => localizer.CanLocalize(target));
        }

        /// <summary>
        /// Writes the texts of the exported entries, one "key, group, length, text" line each
        /// separated by tabs, to Localization/&lt;table&gt;.txt in the persistent data folder; the
        /// group is the table's name and the length comes from a LocalizationLengthPatternTable
        /// beside this table (0 without one). ImportedLanguage reads such a file back.
        /// </summary>
        [ContextMenu("Export")]
        protected void Export()
        {
            var lengthTable = GetComponent<LocalizationLengthPatternTable>();
            var texts = new Dictionary<string, string>();
            foreach (var entry in GetExportedEntries())
            {
                GetLocalizerFor(entry.target)?.GetTexts(entry.target, entry.key, texts);
            }

            var file = new StringBuilder();
            foreach (var text in texts)
            {
                var row = new ExportedLanguageKey(text.Key, text.Value, name, lengthTable ? lengthTable.GetLength(text.Key) : 0);
                file.Append(row.key).Append('\t').Append(row.keyGroup).Append('\t').Append(row.length).Append('\t')
                    .Append((row.value ?? string.Empty).Replace("\n", "\\n")).Append('\n');
            }

            var folder = System.IO.Path.Combine(Application.persistentDataPath, "Localization");
            Directory.CreateDirectory(folder);
            File.WriteAllText(System.IO.Path.Combine(folder, name + ".txt"), file.ToString());
        }
    }
}
