/*
 * Maps localization keys to maximum lengths using wildcard patterns. Patterns are checked in list
 * order and the first match wins. TryGetLength, which I18n's length debugging calls, treats 0 as
 * no match. A context-menu action folds every table on the GameObject into one new component.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using UnityEngine;

    public class LocalizationLengthPatternTable : MonoBehaviour
    {
        [SerializeField]
        private List<LocalizationLengthPatternTableEntry> _entries;
        public List<LocalizationLengthPatternTableEntry> entries => _entries;

        public bool TryGetLength(string key, out int length)
        {
            length = GetLength(key);
            return length > 0;
        }

        public int GetLength(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return 0;
            }

            foreach (var entry in _entries)
            {
                // Empty patterns and non-positive lengths are skipped, so they never match.
                if (string.IsNullOrEmpty(entry.pattern) || entry.length <= 0)
                {
                    continue;
                }

                // Only * acts as a wildcard; everything else is literal and the whole key must
                // match. Pattern "ui.*.title" becomes ^ui\..*\.title$, which matches ui.shop.title
                // but not ui.shop.title2.
                var patternRegex = "^" + Regex.Escape(entry.pattern.Trim()).Replace("\\*", ".*") + "$";
                if (Regex.IsMatch(key, patternRegex))
                {
                    return entry.length;
                }
            }

            return 0;
        }

        [ContextMenu("Merge All Tables On This GameObject")]
        private void MergeAllTablesOnThisGameObject()
        {
            // Tables are collected before the new component is added, so the merged table is not
            // destroyed and entries keep their original order.
            var tables = gameObject.GetComponents<LocalizationLengthPatternTable>();
            var merged = gameObject.AddComponent<LocalizationLengthPatternTable>();
            merged._entries = new List<LocalizationLengthPatternTableEntry>();

            foreach (var table in tables)
            {
                foreach (var item in table.entries)
                {
                    merged.entries.Add(item);
                }

                DestroyImmediate(table);
            }
        }
    }

    [System.Serializable]
    public class LocalizationLengthPatternTableEntry
    {
        [SerializeField]
        private string _pattern;
        [SerializeField]

        private int _length;
        public string pattern { get { return _pattern; } set { _pattern = value; } }
        public int length { get { return _length; } set { _length = value; } }
        public LocalizationLengthPatternTableEntry(string pattern, int length)
        {
            _pattern = pattern;
            _length = length;
        }

        /// <summary>
        /// The default entry matches every key with a length of 100.
        /// </summary>
        public LocalizationLengthPatternTableEntry() : this("*", 100)
        {

        }

        public LocalizationLengthPatternTableEntry(LocalizationLengthPatternTableEntry entry) : this(entry._pattern, entry._length)
        {

        }
    }
}
