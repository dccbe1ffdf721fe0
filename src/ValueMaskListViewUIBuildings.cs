/*
 * Fills the building mask with buildings grouped by their data category. Buildings without a
 * category, modules and buildings in blacklisted categories are skipped.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	public class ValueMaskListViewUIBuildings : ValueMaskListViewUI
	{
		[GameDataObjectProperty(typeof(DataCategory))]
		public DataCategory[] blacklistedBuildingCategories;

		protected override void Initialize()
		{
			// Each element keeps the Building as userData, which CreateScenario casts back, and
			// starts unselected.
			Initialize(
				GameData.instance.GetAssets<Building>()
				.Where(ShowBuildingInList)
				.ToMultiValueDictionary(v => v.category)
				.Select(p => new CategoryDescription(p.Key.categoryName, 
					p.Value.Select(v => new MaskElementDescription(
						new UIContent(v.buildingName, v.svgIcon, v.description), v)).ToList()))
				.ToList());
		}

		private bool ShowBuildingInList(Building building)
		{
			return building.category && !building.isModule && Array.IndexOf(blacklistedBuildingCategories, building.category) < 0;
		}
	}
}
