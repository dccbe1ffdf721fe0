/*
 * Keeps the per-category expand buttons and an expand-all button in step with the expanded flags
 * of the warehouse view model's dispatch categories. Clicks only change those flags: OnButtonClick
 * flips one category, and the expand-all handler sets every visible category. Update reads the
 * flags back every frame and recolours the buttons, so the colours follow the flags whatever
 * changed them. Per-category buttons must call RegisterButton to be recoloured. The expand-all
 * listener is added in Awake only when the view model is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
    public class DispatchCategoriesExpandButtonsContainer : MonoBehaviour
    {
        public WarehouseUIViewModel warehouseUiViewModel;

        public Button expandAllButton;

        [Header("Colors")]
        public Color buttonActiveColor;

        public Color buttonDisabledColor;

        /// <summary>
        /// Filled through RegisterButton, which ignores duplicates, so a button is recoloured at
        /// most once per matching category each frame.
        /// </summary>
        private List<DispatchCategoryExpandButton> _buttons = new List<DispatchCategoryExpandButton>();

        private void Awake()
        {
            if (warehouseUiViewModel == null)
            {
                Debug.LogError("WarehouseUIViewModel is null, must be set in the inspector");
            }
            else
            {
                // The listener is attached only when the view model is present, so the expand-all
                // button stays inert without one.
                expandAllButton.onClick.AddListener(OnAllButtonClick);
            }
        }

        public void RegisterButton(DispatchCategoryExpandButton button)
        {
            if (!_buttons.Contains(button))
            {
                _buttons.Add(button);
            }
        }

        /// <summary>
        /// Expands or collapses every visible category as a group. With three visible categories
        /// and none expanded, anyExpanded stays false and all are expanded. With one expanded,
        /// allExpanded is false and all are expanded. With all three expanded, everything is
        /// collapsed. So the button collapses only when every visible category is already open.
        /// </summary>
        private void OnAllButtonClick()
        {
            // anyExpanded marks that some visible category is expanded, allExpanded that all are;
            // categories that are empty or of type NONE are ignored.
            bool anyExpanded = false;
            bool allExpanded = true;
            foreach (WarehouseDispatchCategoryViewModel dispatchCategory in warehouseUiViewModel.dispatchCategories)
            {
                if (!dispatchCategory.isEmpty && dispatchCategory.categoryType != DispatchCategoryType.NONE)
                {
                    if (dispatchCategory.expanded)
                    {
                        anyExpanded = true;
                    }
                    else
                    {
                        allExpanded = false;
                    }
                }
            }
            if (anyExpanded)
            {
                SetAllExpanded(!allExpanded);
            }
            else
            {
                // This branch also runs when there are no visible categories, in which case
                // SetAllExpanded changes nothing.
                SetAllExpanded(value: true);
            }
        }

        /// <summary>
        /// Toggles the first category whose type matches the button's type. Unlike the expand-all
        /// path, it does not skip empty or NONE categories. The new colour appears on the next
        /// Update.
        /// </summary>
        public void OnButtonClick(DispatchCategoryExpandButton dispatchCategoryExpandButton)
        {
            foreach (WarehouseDispatchCategoryViewModel dispatchCategory in warehouseUiViewModel.dispatchCategories)
            {
                if (dispatchCategory.categoryType == dispatchCategoryExpandButton.categoryType)
                {
                    dispatchCategory.expanded = !dispatchCategory.expanded;
                    break;
                }
            }
        }

        /// <summary>
        /// Only non-empty categories that are not of type NONE are written, matching the set that
        /// OnAllButtonClick inspects.
        /// </summary>
        private void SetAllExpanded(bool value)
        {
            foreach (WarehouseDispatchCategoryViewModel dispatchCategory in warehouseUiViewModel.dispatchCategories)
            {
                if (!dispatchCategory.isEmpty && dispatchCategory.categoryType != DispatchCategoryType.NONE)
                {
                    dispatchCategory.expanded = value;
                }
            }
        }

        private void Update()
        {
            if (!(warehouseUiViewModel == null))
            {
                bool allExpanded = true;
                foreach (WarehouseDispatchCategoryViewModel dispatchCategory in warehouseUiViewModel.dispatchCategories)
                {
                    if (dispatchCategory.categoryType == DispatchCategoryType.NONE)
                    {
                        continue;
                    }
                    // Empty categories do not stop the expand-all button from looking active, even
                    // when their flag is false.
                    if (!dispatchCategory.isEmpty && !dispatchCategory.expanded)
                    {
                        allExpanded = false;
                    }
                    foreach (DispatchCategoryExpandButton button in _buttons)
                    {
                        if (button.categoryType == dispatchCategory.categoryType)
                        {
                            // A category's button looks active only when the category is both
                            // expanded and non-empty, so an empty category shows inactive even
                            // when flagged expanded.
                            SetButtonColorActive(button.buttonComponent, dispatchCategory.expanded && !dispatchCategory.isEmpty);
                        }
                    }
                    // This runs inside the loop, so the colour is rewritten per category and the
                    // last write uses the final allExpanded. If every category is NONE, the
                    // expand-all colour is never set.
                    SetButtonColorActive(expandAllButton, allExpanded);
                }
            }
        }

        /// <summary>
        /// Requires an SVGImage component on the button's GameObject; the colour is the inspector's
        /// active or disabled colour chosen by value.
        /// </summary>
        public void SetButtonColorActive(Button button, bool value)
        {
            SVGImporter.SVGImage component = button.gameObject.GetComponent<SVGImporter.SVGImage>();
            if (value)
            {
                component.color = buttonActiveColor;
            }
            else
            {
                component.color = buttonDisabledColor;
            }
        }
    }
}
