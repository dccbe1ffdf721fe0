/*
 * Drives a selection popup entirely through the callbacks passed to Open. The tab index picks
 * categories through getCategories, and the chosen category and tab pick objects through
 * getObjects. Each object becomes an Item holding its name, icon and selection state. Open must
 * run first, since SelectTab and SelectCategory call the stored delegates. Toggle forwards the
 * click and then rereads the state instead of flipping it itself.
 */
using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A popup to pick objects: one tab per slot, categories per tab and the objects of the chosen
	/// category, each shown selected or not; clicking one hands it to the caller to toggle.
	/// </summary>
	public class GenericSelectionTooltip : MonoBehaviour
	{
		public class Item
		{
			public object value;
			public string name;
			public SVGAsset icon;
			public bool selected;
		}

		private Action<object, int> _onToggle;
		private Func<DataCategory, int, List<object>> _getObjects;
		private Func<int, List<DataCategory>> _getCategories;
		private Func<object, string> _getName;
		private Func<object, int, bool> _isSelected;
		private Func<object, SVGAsset> _getIcon;

		public RectTransform anchor { get; private set; }

		public List<DataCategory> tabs { get; private set; } = new List<DataCategory>();

		public int currentTab { get; private set; }

		public List<DataCategory> categories { get; private set; } = new List<DataCategory>();

		public DataCategory currentCategory { get; private set; }

		public List<Item> items { get; } = new List<Item>();

		public void Open(Action<object, int> onToggle, RectTransform anchor, List<DataCategory> tabs, Func<DataCategory, int, List<object>> getObjects, Func<int, List<DataCategory>> getCategories, Func<object, string> getName, Func<object, int, bool> isSelected, Func<object, SVGAsset> getIcon)
		{
			_onToggle = onToggle;
			_getObjects = getObjects;
			_getCategories = getCategories;
			_getName = getName;
			_isSelected = isSelected;
			_getIcon = getIcon;
			this.anchor = anchor;
			this.tabs = tabs;
			gameObject.SetActive(true);
			// Opening always starts on the first tab, which rebuilds both the categories and the
			// items.
			SelectTab(0);
		}

		public void SelectTab(int tab)
		{
			currentTab = tab;
			categories = _getCategories(tab);
			// With no categories, the current category becomes null and the item list ends up
			// empty.
			SelectCategory(categories.Count > 0 ? categories[0] : null);
		}

		public void SelectCategory(DataCategory category)
		{
			currentCategory = category;
			items.Clear();
			// This checks the tab's category list, not the argument, so a null category passed
			// while categories exist still reaches getObjects.
			if (categories.Count == 0)
			{
				return;
			}
			foreach (object value in _getObjects(category, currentTab))
			{
				items.Add(new Item { value = value, name = _getName(value), icon = _getIcon(value), selected = _isSelected(value, currentTab) });
			}
		}

		public void Toggle(Item item)
		{
			_onToggle(item.value, currentTab);
			// The state is queried again after onToggle, so the item shows what the caller
			// actually applied, even if the caller refused the change.
			item.selected = _isSelected(item.value, currentTab);
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
