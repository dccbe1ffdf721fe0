/*
 * Localizer for CampaignConfig assets. Localize replaces every step's and objective's description
 * with the text found for its key. GetTexts collects the current descriptions under the same keys
 * to build a table. The key map is looked up with the step and objective objects themselves, so it
 * must hold the items of the config being localized.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using Campaign;
    using UnityEngine;

    /// <summary>
    /// Localizes the descriptions of a campaign's steps and objectives under the keys of the key
    /// map set before (a step or objective missing from it uses its own localization key).
    /// </summary>
    public class CampaignLocalizer : ILocalizer
    {
        /// <summary>
        /// Starts empty, so until SetKeyMap is called every item uses its own localization key.
        /// </summary>
        private Dictionary<object, string> _keyMap = new Dictionary<object, string>();

        public void SetKeyMap(Dictionary<object, string> keyMap)
        {
            _keyMap = keyMap;
        }

        public bool CanLocalize(Object target)
        {
            return target is CampaignConfig;
        }

        public void Localize(Object target, string key)
        {
            foreach (var step in ((CampaignConfig) target).steps)
            {
                step.description = I18n.Get(GetKey(step, step.localizationKey), step.description);
                foreach (var objective in step.objectives)
                {
                    objective.description = I18n.Get(GetKey(objective, objective.localizationKey), objective.description);
                }
            }
        }

        public void InitializeTable(Object target, List<LocalizationTableEntry> result)
        {
            result.Add(new LocalizationTableEntry(target, LocalizationUtility.CleanUpKey(target.name)));
        }

        public void GetTexts(Object target, string key, Dictionary<string, string> result)
        {
            foreach (var step in ((CampaignConfig) target).steps)
            {
                // When two items share a key, the later item's text overwrites the earlier one in
                // the result.
                result[GetKey(step, step.localizationKey)] = step.description;
                foreach (var objective in step.objectives)
                {
                    result[GetKey(objective, objective.localizationKey)] = objective.description;
                }
            }
        }

        private string GetKey(object item, string localizationKey)
        {
            return _keyMap.TryGetValue(item, out var key) ? key : localizationKey;
        }
    }
}
