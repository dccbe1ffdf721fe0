/*
 * Localizes a serialized list of campaigns through one shared CampaignLocalizer. Before it
 * localizes or exports, it hands that localizer a map from each step and objective object to its
 * generated key. Steps, and separately objectives, whose descriptions match case-insensitively
 * across all campaigns keep their bare localizationKey. A description that occurs once gets the
 * owning campaign's name as a prefix. Both DoLocalize and GetExportedEntries rebuild the map
 * first, so each call reflects the current campaign list.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class CampaignLocalizationTable : LocalizationTable
    {
        [SerializeField]
        private List<CampaignConfig> _campaigns;
        /// <summary>
        /// The same instance is registered in AddLocalizers and used by DoLocalize and
        /// GetExportedEntries, so the key map set on it is shared by both paths.
        /// </summary>
        private CampaignLocalizer _localizer = new CampaignLocalizer();

        protected override void DoLocalize()
        {
            _localizer.SetKeyMap(BuildKeyMap());
            foreach (var campaign in _campaigns)
            {
                _localizer.Localize(campaign, string.Empty);
            }
        }

        protected override void AddLocalizers(List<ILocalizer> localizers)
        {
            localizers.Add(_localizer);
        }

        protected override IEnumerable<LocalizationTableEntry> GetExportedEntries()
        {
            _localizer.SetKeyMap(BuildKeyMap());
            var result = new List<LocalizationTableEntry>();
            foreach (var campaign in _campaigns)
            {
                _localizer.InitializeTable(campaign, result);
            }

            return result;
        }

        /// <summary>
        /// Maps each step and objective object to its cleaned key. The first pass records which
        /// campaign holds each one, so that keys for descriptions used once can be prefixed with
        /// that campaign's name.
        /// </summary>
        private Dictionary<object, string> BuildKeyMap()
        {
            var campaignMap = new Dictionary<object, CampaignConfig>();
            var result = new Dictionary<object, string>();

            // build a map to map a campaign step back to the campaign
            foreach (var campaign in _campaigns)
            {
                foreach (var step in campaign.steps)
                {
                    campaignMap[step] = campaign;
                    foreach (var objective in step.objectives)
                    {
                        campaignMap[objective] = campaign;
                    }
                }
            }

            // generate keys for steps
            var allSteps = _campaigns.SelectMany(x => x.steps);
            // Grouping spans every campaign: steps described "Build Farm" in one campaign and
            // "build farm" in another fall into one group of two.
            var stepGroups = allSteps.GroupBy(x => x.description, System.StringComparer.OrdinalIgnoreCase);
            BuildKeyMap(campaignMap, result, stepGroups, x => x.localizationKey);

            // generate keys for objectives
            var allObjectives = allSteps.SelectMany(x => x.objectives);
            var objectiveGroups = allObjectives.GroupBy(x => x.description, System.StringComparer.OrdinalIgnoreCase);
            BuildKeyMap(campaignMap, result, objectiveGroups, x => x.localizationKey);

            return result;
        }

        private void BuildKeyMap<T>(
            Dictionary<object, CampaignConfig> campaignMap,
            Dictionary<object, string> keyMap,
            IEnumerable<IGrouping<string, T>> groupings,
            System.Func<T, string> keyGetter
        )
        {
            foreach (var grouping in groupings)
            {
                // A shared description means a campaign prefix would not apply to all of them, so
                // every member keeps its own localizationKey, only cleaned up.
                if (grouping.Count() > 1)
                {
                    // there are duplicates! use the current key as it is, without the campaign name
                    // ex some_name
                    foreach (var item in grouping)
                    {
                        keyMap[item] = LocalizationUtility.CleanUpKey(keyGetter(item));
                    }
                }
                else
                {
                    // no duplicates, just build the key by prefixing some_name with the campaign name
                    // ex campaign.some_name
                    var item = grouping.First();
                    // Example: a campaign named tutorial whose only step with its description has
                    // key intro gives "tutorial.intro" before CleanUpKey.
                    var key = campaignMap[item].name + "." + keyGetter(item);
                    keyMap[item] = LocalizationUtility.CleanUpKey(key);
                }
            }
        }
    }
}
