/*
 * Accepts a click target only when, after the base checks pass, the enclosing list row's warehouse
 * dispatch view model has a destination whose prefab equals the configured building.
 */
using UI.DataBindings;
using UnityEngine;

namespace BelnoTor
{
    public class AwhDispatchSlotTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        [GameDataObjectProperty(typeof(Building))]
        public Building prefab;

        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective)) return false;

            var element = GetComponentInParent<DataBindingListElement>();
            return ((WarehouseDispatchViewModel) element.cachedObject).destination?.prefab == prefab;
        }
    }
}
