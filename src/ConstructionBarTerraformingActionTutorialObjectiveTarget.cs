/*
 * Accepts a click target when, after base checks, the enclosing list row is a construction bar
 * terraforming entry whose action equals the configured action.
 */
using UI.DataBindings;
using UnityEngine;

namespace BelnoTor
{
    public class ConstructionBarTerraformingActionTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        public TerraformingAction action;

        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective)) return false;

            var element = GetComponentInParent<DataBindingListElement>();
            return ((TerraformingActionConstructionBarMenuEntryViewModel) element.cachedObject).action == action;
        }
    }
}
