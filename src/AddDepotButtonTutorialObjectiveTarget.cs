/*
 * Accepts a click target only when, after the base checks pass, its enclosing list row shows a
 * module prefab equal to the configured building prefab.
 */
using UI.DataBindings;
using UnityEngine;

namespace BelnoTor
{
    public class AddDepotButtonTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        [GameDataObjectProperty(typeof(Building))]
        public Building prefab;

        private MultiModuleOwnerButtonsViewModel.ModulePrefabViewModel _viewModel;

        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective)) return false;

            // The row's view model is read from the parent list element on the first call and
            // reused by every later call.
            if (_viewModel == null)
            {
                var element = GetComponentInParent<DataBindingListElement>();
                _viewModel = (MultiModuleOwnerButtonsViewModel.ModulePrefabViewModel)element.cachedObject;
            }

            return _viewModel.prefab == prefab;
        }
    }
}
