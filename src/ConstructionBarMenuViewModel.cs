/*
 * Holds every group added to the construction menu and exposes a window of up to maxGroupCount of
 * them as group view models, scrolled by scrollAmount. Adding, removing, clearing or scrolling
 * rebuilds that window and reruns the layout, which also runs when a group gains an entry. The
 * layout picks a column count per visible group so the total fits the screen width and row counts
 * stay balanced. Closing the menu clears all groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class ConstructionBarMenuViewModel
	{
		/// <summary>
		/// Every group, visible or not; groups holds only the visible slice starting at
		/// _groupIndex.
		/// </summary>
		private readonly List<ConstructionBarMenuEntryGroup> _allGroups = new List<ConstructionBarMenuEntryGroup>();

		private bool _isOpen;

		/// <summary>
		/// Index into _allGroups of the first visible group.
		/// </summary>
		private int _groupIndex;

		public List<ConstructionBarMenuEntryGroupViewModel> groups { get; } = new List<ConstructionBarMenuEntryGroupViewModel>();

		public int maxGroupCount { get; set; }

		public int scrollAmount { get; set; }

		public float entryWidth { get; set; }

		public bool isOpen
		{
			get
			{
				return _isOpen;
			}
			private set
			{
				// The event fires only on an actual change, so repeated Open or Close calls raise
				// nothing.
				if (_isOpen != value)
				{
					_isOpen = value;
					OnIsOpenChanged();
				}
			}
		}

		public bool canScrollLeft => _groupIndex > 0;

		/// <summary>
		/// Example: 5 groups with maxGroupCount 3 allow scrolling right while _groupIndex is below
		/// 2.
		/// </summary>
		public bool canScrollRight => _groupIndex < _allGroups.Count - maxGroupCount;

		public bool canScrollInAnyDirection => _allGroups.Count > maxGroupCount;

		public event Action<ConstructionBarMenuViewModel, bool> isOpenChanged;

		public ConstructionBarMenuViewModel(int maxGroupCount, int scrollAmount, float entryWidth)
		{
			this.maxGroupCount = maxGroupCount;
			this.scrollAmount = scrollAmount;
			this.entryWidth = entryWidth;
		}

		public ConstructionBarMenuViewModel()
		{
		}

		public ConstructionBarMenuEntryGroup AddGroup(string name)
		{
			ConstructionBarMenuEntryGroup constructionBarMenuEntryGroup = new ConstructionBarMenuEntryGroup(name);
			// Subscribing lets the column layout follow entries added to the group later.
			constructionBarMenuEntryGroup.entryAdded += OnEntryAdded;
			_allGroups.Add(constructionBarMenuEntryGroup);
			UpdateVisibleGroups();
			return constructionBarMenuEntryGroup;
		}

		public bool RemoveGroup(string groupName)
		{
			// Searches from the end, removes only the last group with that name and unsubscribes
			// from it; returns false when no name matches.
			for (int i = _allGroups.Count - 1; i >= 0; i--)
			{
				ConstructionBarMenuEntryGroup constructionBarMenuEntryGroup = _allGroups[i];
				if (constructionBarMenuEntryGroup.name == groupName)
				{
					constructionBarMenuEntryGroup.entryAdded -= OnEntryAdded;
					_allGroups.RemoveAt(i);
					UpdateVisibleGroups();
					return true;
				}
			}
			return false;
		}

		public void ClearGroups()
		{
			foreach (ConstructionBarMenuEntryGroup group in _allGroups)
			{
				group.entryAdded -= OnEntryAdded;
			}
			_allGroups.Clear();
			_groupIndex = 0;
			UpdateVisibleGroups();
		}

		public void Open()
		{
			isOpen = true;
		}

		public void Close()
		{
			isOpen = false;
			// Closing also empties the menu, so whoever reopens it must add the groups again.
			ClearGroups();
		}

		public void ScrollLeft()
		{
			_groupIndex = Mathf.Max(_groupIndex - scrollAmount, 0);
			UpdateVisibleGroups();
		}

		public void ScrollRight()
		{
			// Example: 5 groups, maxGroupCount 3, scrollAmount 1: index 1 becomes 2, and further
			// calls keep it at 2.
			_groupIndex = Mathf.Min(_groupIndex + scrollAmount, _allGroups.Count - maxGroupCount);
			UpdateVisibleGroups();
		}

		private void UpdateVisibleGroups()
		{
			// Existing view model objects are reused slot by slot, so bound UI keeps its models;
			// slot i is pointed at group _groupIndex + i.
			for (int i = 0; i < maxGroupCount; i++)
			{
				int allGroupIndex = i + _groupIndex;
				if (allGroupIndex >= _allGroups.Count)
				{
					break;
				}
				ConstructionBarMenuEntryGroupViewModel constructionBarMenuEntryGroupViewModel;
				if (i >= groups.Count)
				{
					constructionBarMenuEntryGroupViewModel = new ConstructionBarMenuEntryGroupViewModel();
					groups.Add(constructionBarMenuEntryGroupViewModel);
				}
				else
				{
					constructionBarMenuEntryGroupViewModel = groups[i];
				}
				constructionBarMenuEntryGroupViewModel.group = _allGroups[allGroupIndex];
				constructionBarMenuEntryGroupViewModel.index = allGroupIndex;
			}
			// Trims by the visible group count.
			for (int j = groups.Count - 1; j >= Mathf.Min(maxGroupCount, _allGroups.Count - _groupIndex); j--)
			{
				groups.RemoveAt(j);
			}
			UpdateLayout();
		}

		private void OnEntryAdded(ConstructionBarMenuEntryGroup group, IConstructionBarMenuEntry entry)
		{
			UpdateLayout();
		}

		private void UpdateLayout()
		{
			// With no visible groups there is nothing to lay out.
			if (groups.Count == 0)
			{
				return;
			}
			int totalEntryCount = 0;
			foreach (ConstructionBarMenuEntryGroupViewModel group in groups)
			{
				int count = group.entries.Count;
				totalEntryCount += count;
				// Starts each group at one column per entry, with at least one so an empty group
				// still divides safely below.
				group.layoutMaxColumnCount = Mathf.Max(count, 1);
			}
			float scaledEntryWidth = entryWidth * GameOptions.uiScale;
			// Number of entry columns that fit the screen at the current UI scale; e.g. 1920 px /
			// (130 × 1.0) gives 14.
			int maxColumnCount = Mathf.FloorToInt((float)Screen.width / scaledEntryWidth);
			if (totalEntryCount > maxColumnCount)
			{
				int excessColumnCount = totalEntryCount - maxColumnCount;
				// Removes the excess one column at a time from the currently widest group; ties go
				// to the last such group, since the scan runs from the end and only a strictly
				// wider one replaces it. Example: 6, 4, 4 entries with 10 columns fitting become
				// 4, 3, 3.
				for (int i = 0; i < excessColumnCount; i++)
				{
					ConstructionBarMenuEntryGroupViewModel widestGroup = null;
					for (int j = groups.Count - 1; j >= 0; j--)
					{
						ConstructionBarMenuEntryGroupViewModel candidate = groups[j];
						if (widestGroup == null || candidate.layoutMaxColumnCount > widestGroup.layoutMaxColumnCount)
						{
							widestGroup = candidate;
						}
					}
					widestGroup.layoutMaxColumnCount--;
				}
			}
			// Tallest group in rows after the width cut; 6, 4, 4 entries at 4, 3, 3 columns all
			// need 2 rows, so 2.
			int maxRowCount = int.MinValue;
			foreach (ConstructionBarMenuEntryGroupViewModel group in groups)
			{
				int rowCount = Mathf.CeilToInt((float)group.entries.Count / (float)group.layoutMaxColumnCount);
				maxRowCount = Mathf.Max(maxRowCount, rowCount);
			}
			foreach (ConstructionBarMenuEntryGroupViewModel group in groups)
			{
				// Drops columns from each group while its row count stays within the tallest;
				// continuing the example, 4, 3, 3 columns become 3, 2, 2, since ceil(6/2) = 3 and
				// ceil(4/1) = 4 exceed 2.
				for (int columnCount = group.layoutMaxColumnCount; columnCount > 1; columnCount--)
				{
					int fewerColumns = columnCount - 1;
					if (Mathf.CeilToInt((float)group.entries.Count / (float)fewerColumns) > maxRowCount)
					{
						break;
					}
					group.layoutMaxColumnCount = fewerColumns;
				}
			}
		}

		private void OnIsOpenChanged()
		{
			this.isOpenChanged?.Invoke(this, _isOpen);
		}
	}
}
