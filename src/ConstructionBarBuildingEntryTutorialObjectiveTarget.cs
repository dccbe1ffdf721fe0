/*
 * Accepts a click target when, after the base checks pass, the enclosing list row is a
 * construction bar building entry whose building equals the configured one.
 */
using UI.DataBindings;
using UnityEngine;

namespace BelnoTor
{
    public class ConstructionBarBuildingEntryTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        [GameDataObjectProperty(typeof(Building))]
        public Building building;

        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective)) return false;

            var element = GetComponentInParent<DataBindingListElement>();
            // The cast throws if the row is bound to any other view model type.
            return ((BuildingConstructionBarMenuEntryViewModel) element.cachedObject).building == building;
        }
    }
}
