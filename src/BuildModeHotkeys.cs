/*
 * Handles terraforming hotkeys. While enabled, it registers its three buttons with the input
 * manager as a block handler. Each frame, if input is not locked, the main menu and tutorial are
 * inactive and no text is being typed, it checks the buttons. The resource-node hotkey is checked
 * first; flatten and raise/lower are checked only when the difficulty allows terraforming. Every
 * hotkey first opens the terraforming menu through its command and then starts the matching mode.
 */
using UnityEngine;

namespace BelnoTor
{
	public class BuildModeHotkeys : MonoBehaviour, IInputButtonBlockHandler
	{
		[GameDataObjectProperty(typeof(ConstructionBarCommand), null)]
		public ConstructionBarCommand	openTerraformingMenuCommand;

		[GameDataObjectProperty(typeof(InputButton), null)]
		public InputButton				flattenHotkeyButton;

		[GameDataObjectProperty(typeof(InputButton), null)]
		public InputButton				raiseLowerHotkeyButton;

		[GameDataObjectProperty(typeof(InputButton), null)]
		public InputButton				buildResourceeHotkeyButton;

		[GameDataObjectProperty(typeof(ResourceNodeConstructable), null)]
		public ResourceNodeConstructable		resourceToBuild;

		private void OnEnable()
		{
			// Registers the same three buttons that OnDisable unregisters, so both arrays must
			// stay in step.
			InputManager.instance.SetBlockHandler(this, new InputButton[]
			{
				flattenHotkeyButton,
				raiseLowerHotkeyButton,
				buildResourceeHotkeyButton
			});
		}

		private void OnDisable()
		{
			InputManager.instance.RemoveBlockHandler(this, new InputButton[]
			{
				flattenHotkeyButton,
				raiseLowerHotkeyButton,
				buildResourceeHotkeyButton
			});
		}

		public void Update()
		{
			if(!CanHandleHotkeys())
				return;

			HandleTerraformingHotkeys();
		}

		private void HandleTerraformingHotkeys()
		{
			if (!openTerraformingMenuCommand.IsEnabled())
				return;

			// An else-if chain, so at most one hotkey acts per frame, and the resource hotkey wins
			// over the other two.
			if (buildResourceeHotkeyButton && resourceToBuild && InputManager.GetButtonDown(buildResourceeHotkeyButton))
			{
				OpenTerraformingMenu();

				// The resource type is set before the mode starts.
				BuildResourceNodeBuildMode.instance.PrepareMode(resourceToBuild);
				BuildResourceNodeBuildMode.instance.StartMode();
			}
			else if(ManagerBehaviour<GameParametersManager>.instance.difficulty.terraforming)
			{
				if (flattenHotkeyButton && InputManager.GetButtonDown(flattenHotkeyButton))
				{
					OpenTerraformingMenu();

					// The terraforming sub-mode is chosen before StartMode so the mode starts with
					// it.
					TerraformingEditMode.instance.mode = TerraformingMode.FLATTEN;
					TerraformingEditMode.instance.StartMode();
				}
				else if (raiseLowerHotkeyButton && InputManager.GetButtonDown(raiseLowerHotkeyButton))
				{
					OpenTerraformingMenu();
					
					TerraformingEditMode.instance.mode = TerraformingMode.OFFSET;
					TerraformingEditMode.instance.StartMode();
				}
			}
		}

		bool CanHandleHotkeys()
		{
			if (!InputManager.instance.isInputLocked && (!CachedManagerBehaviour<MainMenu>.instance || !CachedManagerBehaviour<MainMenu>.instance.isActive) && !ManagerBehaviour<TutorialManager>.instance.isTutorialActive && !Utils.IsInputtingTextToUI())
			{
				return true;
			}

			return false;
		}
		
		void OpenTerraformingMenu()
		{
			// An already active menu is not executed again.
			if(openTerraformingMenuCommand.IsActive())
				return;

			openTerraformingMenuCommand.Execute(true);
		}

		/// <summary>
		/// Blocks a button only while the terraforming command is enabled and hotkeys can be
		/// handled; the resource button is blocked only if a resource to build is assigned.
		/// </summary>
		public bool ShouldBlock(InputButton button)
		{
			return openTerraformingMenuCommand.IsEnabled() &&
				CanHandleHotkeys() &&
				(buildResourceeHotkeyButton != button || resourceToBuild);
		}
	}
}
