using System;
using Blueprints;
using Blueprints.BuildModes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's blueprint modes (making one from a selection, placing one) and the blueprints
	/// panel's parts: the name field, the New, Save and Upload buttons and the list with its entry.
	/// </summary>
	public static class BlueprintsUi
	{
		public static void Create()
		{
			var modes = new GameObject("BlueprintModes");
			modes.SetActive(false);
			modes.AddComponent<BlueprintCreateMode>().enabled = false;
			BlueprintPlaceMode placeMode = modes.AddComponent<BlueprintPlaceMode>();
			placeMode.validObjectMaterial = new Material((Shader)null);
			placeMode.invalidObjectMaterial = new Material((Shader)null);
			placeMode.enabled = false;
			modes.SetActive(true);

			BlueprintsPanel panel = BlueprintsPanel.instance;
			panel.nameField = AddChild<TMP_InputField>(panel, "Name");
			AddButton(panel, "New", panel.NewBlueprint);
			AddButton(panel, "Save", panel.SaveSelection);
			AddButton(panel, "Upload", panel.UploadSelected);
			panel.entriesParent = AddChild<Transform>(panel, "List");
			panel.entryPrefab = AddChild<Button>(panel, "Entry");
			panel.entryPrefab.gameObject.SetActive(false);
		}

		private static T AddChild<T>(Component parent, string name) where T : Component
		{
			var gameObject = new GameObject(name);
			gameObject.transform.SetParent(parent.transform, false);
			return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
		}

		private static void AddButton(Component parent, string name, Action onClick)
		{
			AddChild<Button>(parent, name).onClick.AddListener(() => onClick());
		}
	}
}
