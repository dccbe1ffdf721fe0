/*
 * Content-creation models for building panel modules, analysis items, AI player name lists,
 * building selection groups and building tags. The panel module model follows the
 * Construct-then-LoadData order. Construct clones a resolved content prefab under the prefabs
 * folder and adds a BuildingPanelModule to it. LoadData fills that module and turns nested rule
 * models into runtime rules through their Get methods. The other models extend CCSingleSOModel,
 * and their LoadData copies fields onto obj, resolving names to game data assets where the target
 * holds references.
 */
using System.Collections.Generic;
using System.Linq;
using SVGImporter;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	[ContentCreationModel(entityType = typeof(BuildingPanelModule))]
	public class CCBuildingPanelModuleModel : CCGameObjectEntityModel<BuildingPanelModule>
	{
		public string moduleName;
		public ModuleTypeRule[] typeRules;
		public ModulePrefabRule[] prefabRules;
		public string icon;
		public int uiOrder;
		public string contentPrefab;

		/// <summary>
		/// Holds the flag shared by both rule kinds; each Get copies it into the runtime rule.
		/// </summary>
		public class ModuleRule
		{
			public bool onlyPlayerOwned;
		}

		public class ModuleTypeRule : ModuleRule
		{
			public string typeName;
			public bool typeInheritance;

			public BuildingPanelModule.ModuleTypeRule Get()
			{
				return new BuildingPanelModule.ModuleTypeRule() { onlyPlayerOwned = onlyPlayerOwned, typeName = typeName, typeInheritance = typeInheritance };
			}
		}

		public class ModulePrefabRule : ModuleRule
		{
			public string prefab;

			public BuildingPanelModule.ModulePrefabRule Get()
			{
				// The prefab name is resolved to a Building game data asset, not to a raw
				// GameObject.
				return new BuildingPanelModule.ModulePrefabRule() { onlyPlayerOwned = onlyPlayerOwned, prefab = ContentCreationUtil.ResolveGameDataAsset<Building>(prefab) };
			}
		}

		public override void Construct(List<Object> constructedObjects)
		{
			var prefab = ContentCreationUtil.ResolveAsset<GameObject>(contentPrefab);
			go = Object.Instantiate(prefab);
			// The prefab's name is copied so the clone doesn't carry Unity's "(Clone)" suffix.
			go.name = prefab.name;
			// With worldPositionStays false, the prefab's local transform values are kept relative
			// to the new parent.
			go.transform.SetParent(CachedManagerBehaviour<ModLoader>.instance.prefabsFolder.transform, worldPositionStays: false);
			// The module component is added to the clone here rather than read from the prefab.
			obj = go.AddComponent<BuildingPanelModule>();
			constructedObjects.Add(obj);
		}

		public override void LoadData()
		{
			obj.moduleName = moduleName;
			// A null rule array becomes an empty list, so obj's lists are never null. For example,
			// data without typeRules gives an empty typeRules list.
			obj.typeRules = typeRules?.Select(x => x.Get()).ToList() ?? new List<BuildingPanelModule.ModuleTypeRule>();
			obj.prefabRules = prefabRules?.Select(x => x.Get()).ToList() ?? new List<BuildingPanelModule.ModulePrefabRule>();
			obj.icon = ContentCreationUtil.ResolveAsset<SVGAsset>(icon);
			obj.uiOrder = uiOrder;
		}
	}

	[ContentCreationModel(entityType = typeof(AnalysisItemDefinition))]
	public class CCAnalysisItemDefinitionModel : CCSingleSOModel<AnalysisItemDefinition>
	{
		/// <summary>
		/// StringEnumConverter lets JSON give the enum as its member name rather than as a number.
		/// </summary>
		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public AnalysisItemOverallProcessingType processingType;

		public string uiLabel;

		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public AnalysisItemType type;

		public override void LoadData()
		{
			obj.processingType = processingType;
			obj.type = type;
			obj.uiLabel = uiLabel;
		}
	}

	[ContentCreationModel(entityType = typeof(AiPlayerNameList))]
	public class CCAiPlayerNameList : CCSingleSOModel<AiPlayerNameList>
	{
		public string displayName;
		public int uiOrder;
		public string[] names;
		public string[] suffixes;

		public override void LoadData()
		{
			obj.displayName = displayName;
			obj.uiOrder = uiOrder;
			// Both lists are new copies of the arrays; the List constructor throws on a null
			// array, so names and suffixes must be present.
			obj.names = new List<string>(names);
			obj.suffixes = new List<string>(suffixes);
		}
	}

	[ContentCreationModel(entityType = typeof(BuildingSelectionCategoryGroup))]
	public class CCBuildingSelectionCategoryGroupModel : CCSingleSOModel<BuildingSelectionCategoryGroup>
	{
		public string groupName;
		public int uiOrder;
		public string[] categories;
		public bool ownedByPlayerOnly = true;
		public bool includeContractDestinations = false;
		public bool isManualDestinationGroup = false;
		public string routeType;

		public override void LoadData()
		{
			obj.groupName = groupName;
			obj.uiOrder = uiOrder;
			// Category names are resolved to DataCategory assets in the same order.
			obj.categories = ContentCreationUtil.ResolveAssets<DataCategory>(categories).ToArray();
			obj.ownedByPlayerOnly = ownedByPlayerOnly;
			obj.includeContractDestinations = includeContractDestinations;
			obj.isManualDestinationGroup = isManualDestinationGroup;
		}
	}

	[ContentCreationModel(entityType = typeof(BuildingTag))]
	public class CCBuildingTagModel : CCSingleSOModel<BuildingTag>
	{
		public bool onlyImplicit;
		public string[] impliedTags;

		public override void LoadData()
		{
			obj.onlyImplicit = onlyImplicit;
			// When impliedTags is null, obj.impliedTags keeps its existing value.
			if (impliedTags != null)
			{
				obj.impliedTags = ContentCreationUtil.ResolveGameDataAssets<BuildingTag>(impliedTags).ToArray();
			}
		}
	}
}
