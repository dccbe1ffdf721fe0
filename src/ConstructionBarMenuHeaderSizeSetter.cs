/*
 * Stretches a group header across the share of the menu width taken by its group's columns. In
 * LateUpdate it sums the column counts of the visible groups, finds where this group starts and
 * ends in that sum and sets the anchors to those fractions, touching the RectTransform only when
 * one of the three values changed.
 */
using UnityEngine;

namespace BelnoTor
{
	public class ConstructionBarMenuHeaderSizeSetter : MonoBehaviour
	{
		public ConstructionBarViewModel constructionBar;

		private int _minIndex;

		private int _maxIndex;

		private int _count;

		public ConstructionBarMenuEntryGroupViewModel group { get; set; }

		private ConstructionBarMenuViewModel menu => constructionBar.menu;

		private void OnEnable()
		{
			// -1 never matches a computed value, so the first LateUpdate after enabling always
			// applies the anchors.
			_minIndex = -1;
			_maxIndex = -1;
			_count = -1;
		}

		private void LateUpdate()
		{
			if (group == null)
			{
				return;
			}

			int minIndex = 0;
			int maxIndex = 0;
			int count = 0;
			foreach (ConstructionBarMenuEntryGroupViewModel menuGroup in menu.groups)
			{
				if (menuGroup == group)
				{
					minIndex = count;
				}
				// Each group contributes the smaller of its entry count and its layout column
				// count. Example: groups using 2, 3 and 1 columns with this group second give min
				// 2, max 5, count 6, so anchors 0.33 to 0.83.
				count += Mathf.Min(menuGroup.entries.Count, menuGroup.layoutMaxColumnCount);
				if (menuGroup == group)
				{
					maxIndex = count;
				}
			}
			if (_minIndex != minIndex || _maxIndex != maxIndex || _count != count)
			{
				_minIndex = minIndex;
				_maxIndex = maxIndex;
				_count = count;
				RectTransform rectTransform = (RectTransform)base.transform;
				rectTransform.anchorMin = new Vector2((float)minIndex / (float)count, 0f);
				rectTransform.anchorMax = new Vector2((float)maxIndex / (float)count, 1f);
				rectTransform.offsetMin = Vector2.zero;
				rectTransform.offsetMax = Vector2.zero;
				rectTransform.pivot = new Vector2(0f, 0.5f);
			}
		}
	}
}
