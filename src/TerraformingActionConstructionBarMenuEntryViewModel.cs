/*
 * Menu entry wrapping a TerraformingAction. Invoking it stops any running edit mode, then either
 * prepares and starts resource node placement for the action's node or sets and starts the
 * terraforming edit mode. Cost, active state and lock state each branch on the action type.
 */
using UnityEngine;

namespace BelnoTor
{
	public class TerraformingActionConstructionBarMenuEntryViewModel : ConstructionBarMenuEntryViewModel
	{
		public TerraformingAction action { get; }

		public override Sprite image => action.icon;

		public override string name => action.name;

		public override string description => action.description;

		public override string cost => Currency.ToString(GetCost(), CurrencyFormat.AUTO);

		public override bool isActive => IsActive();

		public override bool isLocked => IsLocked();

		public TerraformingActionConstructionBarMenuEntryViewModel(TerraformingAction action)
		{
			this.action = action;
		}

		public override void Invoke()
		{
			EditMode.StopEditModes();
			if (action.type == TerraformingAction.Type.ENABLE_RESOURCE_CREATION)
			{
				BuildResourceNodeBuildMode.instance.PrepareMode(action.node);
				BuildResourceNodeBuildMode.instance.StartMode();
			}
			else
			{
				TerraformingEditMode.instance.mode = action.mode;
				TerraformingEditMode.instance.StartMode();
			}
		}

		private int GetCost()
		{
			if (action.type != TerraformingAction.Type.ENABLE_RESOURCE_CREATION)
			{
				// Terraforming actions show the per-height-unit cost cast to int, e.g. 12.7
				// becomes 12; resource creation shows the node's build cost.
				return (int)TerraformingEditMode.instance.terraformCostPerHeightUnit;
			}
			return (int)action.node.buildCost;
		}

		private bool IsActive()
		{
			if (action.type != TerraformingAction.Type.ENABLE_RESOURCE_CREATION)
			{
				if (TerraformingEditMode.instance.enabled)
				{
					return action.mode == TerraformingEditMode.instance.mode;
				}
				return false;
			}
			if (BuildResourceNodeBuildMode.instance.enabled)
			{
				// Resource creation is active only while node placement runs with this action's
				// node as its prefab.
				return action.node == BuildResourceNodeBuildMode.instance.resourceNodePrefab;
			}
			return false;
		}

		private bool IsLocked()
		{
			// Only terraforming-mode actions can be locked: outside scenario editing, when the
			// difficulty disables terraforming. Resource creation is never locked.
			return !ScenarioManager.instance.isEditing && action.type != TerraformingAction.Type.ENABLE_RESOURCE_CREATION && !GameParametersManager.instance.difficulty.terraforming;
		}
	}
}
