/*
 * Help trigger on opening a context window. With no filters set, every window passes. Any filter
 * that is set requires a building panel whose building matches the prefab and category and, when
 * playerControlledOnly is set, is owned by the local player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Open Context Window")]
	public class OpenContextWindowCondition : HelpCondition<ContextUIOpenEvent>
	{
		protected override bool Handle(ContextUIOpenEvent e, IDictionary<string, object> arguments)
		{
			if (building || category || playerControlledOnly)
			{
				BuildingPanelViewModel component = e.ui.GetComponent<BuildingPanelViewModel>();
				if (!component)
				{
					return false;
				}
				if (building && component.building.prefab != building)
				{
					return false;
				}
				if (category && !component.building.category.IsInCategory(category))
				{
					return false;
				}
				if (playerControlledOnly && component.building.buildingOwner != Player.localPlayer)
				{
					return false;
				}
				// The building's display name is passed as the building argument only when the
				// filters ran. It is read from the window's context object, not from the panel.
				arguments.Add("building", e.ui.context.GetComponent<Building>().buildingName);
			}
			return true;
		}

		[GameDataObjectProperty(typeof(Building))]
		public Building building;

		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory category;

		public bool playerControlledOnly;
	}
}
