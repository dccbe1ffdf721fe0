using System;
using System.Collections.Generic;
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
	}
}
