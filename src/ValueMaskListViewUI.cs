/*
 * A selectable list of named categories of elements, stored in the option value as
 * ValueMaskOptionData. Subclasses call Initialize with category descriptions, which replaces the
 * categories with new ones copying each element's content, user data and selected flag. Elements
 * expose their content's text, icon and tooltip, and can toggle their selection.
 */
using System;
using System.Collections.Generic;

using SVGImporter;

namespace BelnoTor
{
	[Serializable]
	public class ValueMaskOptionData
	{
		public List<ValueMaskListViewUI.ValueMaskCategory> categories = new List<ValueMaskListViewUI.ValueMaskCategory>();
	}

	public class ValueMaskListViewUI : NewGameOptionExpandableViewModel<ValueMaskOptionData>
	{
		[Serializable]
		public class ValueMaskCategory
		{
			public string name { get; set; }
			/// <summary>
			/// Starts empty and, unlike objective categories, expanded, since minimized defaults to
			/// false.
			/// </summary>
			public List<ValueMaskElement> elements { get; set; } = new List<ValueMaskElement>();
			public bool minimized { get; set; }

			public void ToggleMinimized()
			{
				minimized = !minimized;
			}
		}

		[Serializable]
		public class ValueMaskElement
		{
			public UIContent content { get; set; }
			public bool selected { get; set; }
			public object userData { get; set; }

			public string name
			{
				// Reads through content, so an element without content throws on name, icon and
				// tooltip.
				get { return content.text; }
			}

			public SVGAsset icon
			{
				get { return content.icon; }
			}

			public string tooltip
			{
				get { return content.tooltip; }
			}

			public void ToggleSelected()
			{
				selected = !selected;
			}
		}

		/// <summary>
		/// The getter tolerates a missing option value, but the setter needs one.
		/// </summary>
		public List<ValueMaskCategory> categories
		{
			get { return optionValue?.categories; }
			set { optionValue.categories = value; }
		}

		protected override void Initialize()
		{
			
		}

		protected void Initialize(List<CategoryDescription> categoryDescriptions)
		{
			// A fresh list sized to the description count replaces the old one, so earlier
			// selections are discarded.
			categories = new List<ValueMaskCategory>(categoryDescriptions.Count);
			foreach (var cat in categoryDescriptions)
			{
				var valueMaskElements = new List<ValueMaskElement>();
				ValueMaskCategory valueMaskCategory;
				foreach (var element in cat.elements)
				{
					valueMaskElements.Add(new ValueMaskElement()
					{
						content = element.content,
						userData = element.userData,
						selected = element.selected
					});
				}
				valueMaskCategory = new ValueMaskCategory()
				{
					elements = valueMaskElements,
					name = cat.name
				};
				categories.Add(valueMaskCategory);

			}
		}

		/// <summary>
		/// Input shape for Initialize, whose element list is read but not kept.
		/// </summary>
		public struct CategoryDescription
		{
			public string name;
			public List<MaskElementDescription> elements;

			public CategoryDescription(string name, List<MaskElementDescription> elements)
			{
				this.name = name;
				this.elements = elements;
			}
		}

		public struct MaskElementDescription
		{
			public UIContent content;
			public object userData;
			public bool selected;

			public MaskElementDescription(UIContent content, object userData, bool selected = false)
			{
				this.content = content;
				this.userData = userData;
				this.selected = selected;
			}
		}
	}
}
