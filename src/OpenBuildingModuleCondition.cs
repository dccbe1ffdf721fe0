/*
 * Help trigger when the user opens a building panel module; openings not flagged as user-selected
 * always fail. Each filter that is set (module asset, module name, building prefab, building
 * category, settlement contract) must match, and unset filters are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Open Building Module")]
	public class OpenBuildingModuleCondition : HelpCondition<BuildingModuleOpenEvent>
	{
		protected override bool Handle(BuildingModuleOpenEvent e, IDictionary<string, object> arguments)
		{
			if (!e.userSelected)
			{
				return false;
			}
			if (module && e.module != module)
			{
				return false;
			}
			// Compared with the module's object name, in addition to the module check, so setting
			// both filters requires both to agree.
			if (!string.IsNullOrEmpty(name) && e.module.name != name)
			{
				return false;
			}
			if (building && e.buildingPanel.building.prefab != building)
			{
				return false;
			}
			if (category && !e.buildingPanel.building.category.IsInCategory(category))
			{
				return false;
			}
			// Looks at the contracts of the settlement the building belongs to.
			if (hasContract && !e.buildingPanel.building.settlement.contracts.hasContract)
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(BuildingPanelModule), null)]
		[NonLocalizedField]
		public BuildingPanelModule module;

		[NonLocalizedField]
		public string name;

		[GameDataObjectProperty(typeof(Building), null)]
		public Building building;

		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory category;

		public bool hasContract;

		public bool canBuy;
	}
}
