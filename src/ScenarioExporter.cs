/*
 * Exports the current scenario into a local mod folder. The live world is captured and written as
 * a .world asset, and the definition is converted to a content model and written as typed JSON.
 * The folder helpers create the mod directory, its desc.json and any subfolder on demand, so every
 * path getter may write to disk.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelnoTor.ContentCreationModels;
using UnityEngine;

namespace BelnoTor
{
	public class ScenarioExporter : MonoBehaviour
	{
		public string exportedScenariosModName = "ExportedScenarios";
		
		public void Export(ScenarioDefinition definition)
		{
			var definitionName = GetDefinitionName(definition);
			
			var worldPath = GetExportedScenariosModPath("assets", $"{definitionName}.world");
			// The passed definition's worldData is replaced and renamed to match the file, so the
			// definition itself changes as a side effect.
			definition.worldData = RuntimeWorldDataExporter.ExportWorld();
			definition.worldData.name = definitionName;
			WorldDataSerializer.Serialize(worldPath, definition.worldData);

			var model = CCScenarioDefinitionModel.FromRuntimeType(definition);
			var modelPath = GetExportedScenariosModPath("content", $"{definitionName}.json");
			JObject json = new JObject();
			json["type"] = typeof(ScenarioDefinition).FullName;
			json["object"] = JObject.FromObject(model);
			File.WriteAllText(modelPath, JsonConvert.SerializeObject(json, Formatting.Indented));
		}

		private string GetDefinitionName(ScenarioDefinition definition)
		{
			// Example: name "Green Valley" and id "gv1" give "Green_Valley-gv1", provided neither
			// holds characters the helper replaces.
			return Utils.ReplaceIllegalNameCharacters($"{definition.scenarioParameters.scenarioName}-{definition.id}").Replace(' ', '_');
		}

		public bool CheckDuplicateScenarioFiles(string id)
		{
			var fileName = $"{id}.json";
			
			// Matches any file whose path ends in "{id}.json", which includes the
			// "{name}-{id}.json" files written by Export; calling it also creates the content
			// folder if it is absent.
			if (Directory.GetFiles(GetExportedScenariosModPath("content")).Any(f => f.EndsWith(fileName)))
			{
				return true;
			}

			return false;
		}
		
		public string GetExportedScenariosModPath(bool createModIfNotExisting = true)
		{
			string modsPath = CachedManagerBehaviour<ModLoader>.instance?.modsPath ?? "Mods";
			var modPath = Path.Combine(modsPath, exportedScenariosModName);
			// The game folder is dataPath cut at its last '/'. For example, "/Game/Game_Data"
			// gives "/Game", and then "Mods/ExportedScenarios" is appended. If modPath is already
			// rooted, Path.Combine returns it unchanged.
			modPath = Path.Combine(Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/')), modPath);

			if (createModIfNotExisting)
			{
				if (!Directory.Exists(modPath))
				{
					Directory.CreateDirectory(modPath);
				}
				
				var modDescFile = Path.Combine(modPath, "desc.json");
				if (!File.Exists(modDescFile))
				{
					var modDesc = new ModDesc
					{
						name = "Exported Scenarios"
					};
					File.WriteAllText(modDescFile, JsonConvert.SerializeObject(modDesc, Formatting.Indented));
				}
			}

			return modPath;
		}
		
		private string GetExportedScenariosModPath(string modSubfolder)
		{
			var dataPath = Path.Combine(GetExportedScenariosModPath(), modSubfolder);
			if (!Directory.Exists(dataPath))
			{
				Directory.CreateDirectory(dataPath);
			}

			return dataPath;
		}
		
		private string GetExportedScenariosModPath(string modSubfolder, string fileName)
		{
			return Path.Combine(GetExportedScenariosModPath(modSubfolder), fileName);
		}
	}
}
