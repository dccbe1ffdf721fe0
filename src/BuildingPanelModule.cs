using System;
using System.Collections.Generic;
using System.Linq;
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One module (tab) of the building panel, e.g. loans or research of the headquarters: a
	/// component of the tab's content prefab, shown for the buildings its rules pick.
	/// </summary>
	public class BuildingPanelModule : MonoBehaviour
	{
		[Serializable]
		public class ModuleRule
		{
			/// <summary>
			/// The rule picks only buildings of the local player.
			/// </summary>
			public bool onlyPlayerOwned;
		}

		/// <summary>
		/// Picks buildings with a component of the named type (or of a type derived from it with
		/// typeInheritance).
		/// </summary>
		[Serializable]
		public class ModuleTypeRule : ModuleRule
		{
			public string typeName;
			public bool typeInheritance;
		}

		/// <summary>
		/// Picks the buildings made from the prefab.
		/// </summary>
		[Serializable]
		public class ModulePrefabRule : ModuleRule
		{
			public Building prefab;
		}

		public string moduleName;
		public List<ModuleTypeRule> typeRules = new List<ModuleTypeRule>();
		public List<ModulePrefabRule> prefabRules = new List<ModulePrefabRule>();
		public SVGAsset icon;
		public int uiOrder;

		/// <summary>
		/// Whether a rule picks the building: a type rule by a component of the type (or derived from
		/// it, with typeInheritance), a prefab rule by the prefab it was made from; a rule for
		/// player-owned buildings picks only the local player's.
		/// </summary>
		public bool Picks(Building building)
		{
			bool owned = building.GetOwner() == Player.localPlayer;
			return typeRules.Exists(rule => (owned || !rule.onlyPlayerOwned) && building.GetComponents<Component>().Any(component => IsOfType(component.GetType(), rule)))
				|| prefabRules.Exists(rule => (owned || !rule.onlyPlayerOwned) && building.prefab == rule.prefab);
		}

		private static bool IsOfType(Type type, ModuleTypeRule rule)
		{
			for (; type != null; type = rule.typeInheritance ? type.BaseType : null)
			{
				if (type.Name == rule.typeName || type.FullName == rule.typeName)
				{
					return true;
				}
			}
			return false;
		}
	}
}
