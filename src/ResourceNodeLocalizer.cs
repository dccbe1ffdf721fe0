/*
 * Connects resource nodes to localization. InitializeTable lists each node under a key cleaned
 * from its object name. GetTexts collects the current tooltip text under the key plus ".name".
 * Localize replaces each non-empty tooltip text with I18n.Get for that key, passing the current
 * text along.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Localizes a resource node's name, the text of the tooltip shown over it, under the node's
    /// key and ".name".
    /// </summary>
    public class ResourceNodeLocalizer : ILocalizer
    {
        public bool CanLocalize(Object target)
        {
            return target is ResourceNode;
        }

        public void Localize(Object target, string key)
        {
            var textKey = GetKey(target, key);
            foreach (var tooltip in ((ResourceNode) target).GetComponents<OpenSimpleTextTooltip>())
            {
                if (!string.IsNullOrEmpty(tooltip.text))
                {
                    // Empty tooltip texts are left untouched, both here and when texts are
                    // collected.
                    tooltip.text = I18n.Get(textKey, tooltip.text);
                }
            }
        }

        public void InitializeTable(Object target, List<LocalizationTableEntry> result)
        {
            result.Add(new LocalizationTableEntry(target, LocalizationUtility.CleanUpKey(target.name)));
        }

        public void GetTexts(Object target, string key, Dictionary<string, string> result)
        {
            foreach (var tooltip in ((ResourceNode) target).GetComponents<OpenSimpleTextTooltip>())
            {
                if (!string.IsNullOrEmpty(tooltip.text))
                {
                    // All tooltips share one key, so with several non-empty tooltips the last
                    // one's text is kept.
                    result[GetKey(target, key)] = tooltip.text;
                }
            }
        }

        private static string GetKey(Object target, string key)
        {
            // An empty key falls back to the cleaned object name; a given key is used as is, so
            // "ore" gives "ore.name".
            return (string.IsNullOrEmpty(key) ? LocalizationUtility.CleanUpKey(target.name) : key) + ".name";
        }
    }
}
