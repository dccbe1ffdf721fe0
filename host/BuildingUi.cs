using System;
using Blueprints;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's objects for building: the main camera the pointer looks through, the build
	/// modes, the construction bar with its hotkeys, the confirmation popup, the tooltip and the
	/// grid overlay the modes show.
	/// </summary>
	public static class BuildingUi
	{
		public static void Create(GameObject managers)
		{
			CreateMainCamera(managers.GetComponent<CameraManager>());
			CreateTerrainCollider();
			var grid = new GameObject("Grid");
			grid.SetActive(false);
			grid.AddComponent<WorldGrid>().id = "grid";
			grid.transform.SetParent(managers.transform, false);
			new GameObject("MouseTrack").AddComponent<RectTransformMouseTrack>();
			new GameObject("Tooltip").AddComponent<SimpleTooltip>();
			ConfirmationPopup popup = CreatePopup();

			var modes = new GameObject("BuildModes");
			modes.SetActive(false);
			BuildBuildingMode buildMode = AddMode<BuildBuildingMode>(modes);
			buildMode.holoMaterial = new Material((Shader)null);
			buildMode.ui = new GameObject("BuildUi");
			buildMode.uiRotateOnly = new GameObject("BuildUiRotateOnly");
			buildMode.uiWithModules = new GameObject("BuildUiWithModules");
			AddMode<BuildModeConnectivityNetwork>(modes);
			AddMode<DemolishBuildMode>(modes).popup = popup;
			AddMode<TerraformingEditMode>(modes).confirmationPopup = popup;
			AddMode<BuildResourceNodeBuildMode>(modes);
			AddMode<BuildEyedropperMode>(modes).replaceMaterial = new Material((Shader)null);
			GameScene.AddWithSettings(modes, typeof(BuildModeUndo));
			modes.SetActive(true);

			var bar = new GameObject("ConstructionBar");
			bar.SetActive(false);
			new GameObject("Blueprints").AddComponent<BlueprintsPanel>().transform.SetParent(bar.transform, false);
			ConstructionBarViewModel viewModel = bar.AddComponent<ConstructionBarViewModel>();
			var behaviours = (ConstructionBarBuiltInBehaviours)GameScene.AddWithSettings(bar, typeof(ConstructionBarBuiltInBehaviours));
			behaviours.constructionBar = viewModel;
			bar.AddComponent<ConstructionBarHotkeys>().constructionBar = viewModel;
			GameScene.AddWithSettings(bar, typeof(BuildModeHotkeys));
			bar.SetActive(true);
		}

		/// <summary>
		/// Looks down on the map, tilted a little from straight down: a screen point falls on the tile
		/// below it, and a point higher up the screen is higher in the world, which terraforming's
		/// raise/lower reads as height.
		/// </summary>
		private static void CreateMainCamera(CameraManager cameraManager)
		{
			const float pitch = 88f;
			var gameObject = new GameObject("Main Camera") { tag = "MainCamera" };
			Camera camera = gameObject.AddComponent<Camera>();
			camera.orthographic = true;
			// A screen pixel stays one tile long on the ground.
			camera.orthographicSize = Screen.height / 2f * Mathf.Sin(pitch * Mathf.Deg2Rad);
			gameObject.transform.rotation = Quaternion.Euler(pitch, 0f, 0f);
			gameObject.transform.position = new Vector3(Screen.width / 2f, 0f, Screen.height / 2f) - gameObject.transform.forward * 200f;
			cameraManager.targetCamera = camera;
		}

		/// <summary>The ground in the camera's view, on the layer that terraforming casts the pointer's ray on.</summary>
		private static void CreateTerrainCollider()
		{
			var terrain = new GameObject("Terrain") { layer = LayerMask.NameToLayer("WorldPerfect") };
			BoxCollider collider = terrain.AddComponent<BoxCollider>();
			collider.center = new Vector3(Screen.width / 2f, 0f, Screen.height / 2f);
			collider.size = new Vector3(Screen.width, 0f, Screen.height);
		}

		/// <summary>The popup with its two buttons, hidden until a mode shows it.</summary>
		private static ConfirmationPopup CreatePopup()
		{
			var gameObject = new GameObject("ConfirmationPopup");
			ConfirmationPopup popup = gameObject.AddComponent<ConfirmationPopup>();
			AddButton(gameObject, "Confirm", popup.Confirm);
			AddButton(gameObject, "Cancel", popup.Cancel);
			gameObject.SetActive(false);
			return popup;
		}

		private static void AddButton(GameObject parent, string name, Action onClick)
		{
			var button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(parent.transform, false);
			button.onClick.AddListener(() => onClick());
		}

		/// <summary>A mode of the scene starts switched off, as the scene holds it.</summary>
		private static T AddMode<T>(GameObject modes) where T : EditMode
		{
			var mode = (T)GameScene.AddWithSettings(modes, typeof(T));
			mode.enabled = false;
			return mode;
		}
	}
}
