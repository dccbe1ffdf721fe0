/*
 * Accepts a click target inside a shares bundle list row, after the base checks pass, but only
 * when some enclosing list element also shows a player other than the local one.
 */
using UI.DataBindings;
using Wallet;
using UnityEngine;

namespace BelnoTor
{
    public class BuySharesTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective)) return false;

            if (!IsValidPlayerInfo()) return false;

            var element = GetComponentInParent<DataBindingListElement>();
            if (element.cachedObject is SharesBundleViewModel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks every ancestor list element and returns true at the first one bound to a
        /// PlayerInfoViewModel whose id differs from the local player's; false when none is found.
        /// </summary>
        private bool IsValidPlayerInfo()
        {
            foreach (var element in GetComponentsInParent<DataBindingListElement>())
            {
                if (element.cachedObject is PlayerInfoViewModel info && info.id != Player.localPlayer.id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
