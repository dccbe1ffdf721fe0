/*
 * Turns an UnlockableModifier into a list of element view models, one per modifier value. Changing
 * the modifier or either provider rebuilds the list with labels, tooltips and first/last flags.
 * Update refreshes the unlocked and selected flags every frame. SetIndex hands a selection to the
 * modifier, and the next Update shows it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class UnlockableModifierViewModel : MonoBehaviour
	{
		public class UnlockableModifierViewModelElement
		{
			public int index { get; set; }

			public bool isFirstElement { get; set; }

			public bool isLastElement { get; set; }

			/// <summary>
			/// A single element is both first and last, so it is never a middle element.
			/// </summary>
			public bool isMiddleElement => !isFirstElement && !isLastElement;

			public string label { get; set; }

			public bool unlocked { get; set; }

			public bool selected { get; set; }

			public string tooltip { get; set; }
		}

		private UnlockableModifier _modifier;

		private IUnlockableModifierValueLabelProvider _labelProvider;

		private IUnlockableModifierValueTooltipProvider _tooltipProvider;

		public UnlockableModifier modifier
		{
			get
			{
				return _modifier;
			}
			set
			{
				// The list is rebuilt only on a real change; assigning the same modifier keeps the
				// existing elements.
				if (_modifier != value)
				{
					_modifier = value;
					ResetElements();
				}
			}
		}

		public IUnlockableModifierValueLabelProvider labelProvider
		{
			get
			{
				return _labelProvider;
			}
			set
			{
				if (_labelProvider != value)
				{
					_labelProvider = value;
					ResetElements();
				}
			}
		}

		public IUnlockableModifierValueTooltipProvider tooltipProvider
		{
			get
			{
				return _tooltipProvider;
			}
			set
			{
				if (_tooltipProvider != value)
				{
					_tooltipProvider = value;
					ResetElements();
				}
			}
		}

		public List<UnlockableModifierViewModelElement> elements { get; } = new List<UnlockableModifierViewModelElement>();

		public void SetIndex(int index)
		{
			modifier?.SetIndex(index);
		}

		private void ResetElements()
		{
			elements.Clear();
			// Without a modifier the list stays empty, so UpdateElements never touches a missing
			// modifier.
			if (!modifier)
			{
				return;
			}
			List<float> modifierValues = modifier.modifierValues;
			for (int i = 0; i < modifierValues.Count; i++)
			{
				// A provider left unset gives null labels or tooltips; setting it later triggers a
				// rebuild, so assignment order does not matter.
				elements.Add(new UnlockableModifierViewModelElement
				{
					index = i,
					isFirstElement = (i == 0),
					isLastElement = (i == modifierValues.Count - 1),
					label = labelProvider?.GetLabel(i),
					tooltip = tooltipProvider?.GetTooltip(i)
				});
			}
		}

		private void UpdateElements()
		{
			for (int i = 0; i < elements.Count; i++)
			{
				UnlockableModifierViewModelElement unlockableModifierViewModelElement = elements[i];
				unlockableModifierViewModelElement.unlocked = modifier.IsUnlocked(i);
				// Exactly one element can be selected. For example, with three values and index 1,
				// the middle element is selected.
				unlockableModifierViewModelElement.selected = modifier.modifierValueIndex == i;
			}
		}

		private void Update()
		{
			UpdateElements();
		}
	}
}
