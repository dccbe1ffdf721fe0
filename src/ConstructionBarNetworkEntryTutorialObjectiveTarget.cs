/*
 * Accepts a construction bar network entry only when its one-way kind, network name and tier all
 * match the configured values, after the base checks pass; any mismatch returns false at the first
 * failing test.
 */
using UI.DataBindings;
using UnityEngine;

namespace BelnoTor
{
    public class ConstructionBarNetworkEntryTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        [GameDataObjectProperty(typeof(ConnectivityNetwork))]
        public ConnectivityNetwork network;
        public int tier;
        public bool oneWay;

        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective)) return false;

            var element = GetComponentInParent<DataBindingListElement>();
            var elementVm = (ConnectivityNetworkConstructionBarMenuEntryViewModel) element.cachedObject;
            // The as cast yields null for rows that are not one-way entries, which lets the next
            // check compare the row's kind with the oneWay setting.
            var oneWayElement = element.cachedObject as OneWayConstructionBarMenuEntryViewModel;

            // Rejects when setting and row disagree, e.g. oneWay true on a plain entry, or oneWay
            // false on a one-way entry.
            if (oneWay && oneWayElement == null || !oneWay && oneWayElement != null)
            {
                return false;
            }

            // Names compare case-insensitively, so "road" matches "Road".
            if (!string.Equals(elementVm.network.networkName, network.networkName, System.StringComparison.OrdinalIgnoreCase))
            {
                return false; // It's the wrong network.
            }

            if (elementVm.tier.tier != tier)
            {
                return false; // It's not the correct tier.
            }

            return true;
        }
    }
}
