/*
 * Help trigger that fires when an edit mode starts and passes only if the mode matches the
 * configured filters. Unset filters are skipped, so with no building, no category and
 * isTerraforming false, every edit-mode start passes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Edit Mode Start")]
	public class EditModeStartCondition : HelpCondition<EditModeStartEvent>
	{
		protected override bool Handle(EditModeStartEvent e, IDictionary<string, object> arguments)
		{
			// Building and category filters apply only to building placement, so any other edit
			// mode fails once either filter is set.
			if (building || category)
			{
				BuildBuildingMode buildBuildingMode = e.editMode as BuildBuildingMode;
				if (!buildBuildingMode)
				{
					return false;
				}
				if (building && buildBuildingMode.currentPrefab != building)
				{
					return false;
				}
				if (category && !buildBuildingMode.currentPrefab.category.IsInCategory(category))
				{
					return false;
				}
			}
			// This check adds to the building checks above, so both sets of filters must pass.
			if (isTerraforming)
			{
				TerraformingEditMode terraformingEditMode = e.editMode as TerraformingEditMode;
				if (!terraformingEditMode)
				{
					return false;
				}
				if (terraformingEditMode.mode != terraformingMode)
				{
					return false;
				}
			}
			return true;
		}

		[GameDataObjectProperty(typeof(Building))]
		public Building building;

		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory category;

		public bool isTerraforming;

		public TerraformingMode terraformingMode;
	}
}
