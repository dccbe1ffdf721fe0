/*
 * Narrows the building-module trigger. After all base filters pass, efficiencyUnlocks also
 * requires a BuildingEfficiency component with at least one tech unlock the local player has
 * researched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Open Building Module After Unlock")]
	public class OpenBuildingModuleAfterUnlock : OpenBuildingModuleCondition
	{
		protected override bool Handle(BuildingModuleOpenEvent e, IDictionary<string, object> arguments)
		{
			if (!base.Handle(e, arguments))
			{
				return false;
			}
			if (efficiencyUnlocks)
			{
				BuildingEfficiency component = e.buildingPanel.building.GetComponent<BuildingEfficiency>();
				if (!component)
				{
					return false;
				}
				// All over an empty unlocks array is true, so a component with no unlocks fails.
				if (component.unlocks.All((TechTreeUnlock u) => !Player.localPlayer.techTree.IsUnlocked(u)))
				{
					return false;
				}
			}
			return true;
		}

		public bool efficiencyUnlocks;
	}
}
