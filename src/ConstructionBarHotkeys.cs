/*
 * Runs keyboard shortcuts for construction bar commands and closes the construction menu on a
 * click of a chosen mouse button. Each frame, when input isn't locked, no main menu or tutorial is
 * active and no text field has focus, it checks the mouse close gesture and then the command
 * hotkeys in uiOrder, running at most one command per frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class ConstructionBarHotkeys : MonoBehaviour
	{
		private readonly List<ConstructionBarCommand> _commands = new List<ConstructionBarCommand>();

		/// <summary>
		/// Mouse button index used to close the menu; a negative value turns mouse closing off.
		/// </summary>
		public int closeWithMouseButton = 1;

		public ConstructionBarViewModel constructionBar;

		private bool _draggedLastFrame;

		private void Awake()
		{
			// Commands are loaded and sorted once, so the hotkey scan order follows uiOrder.
			GameData.instance.GetAssets(_commands);
			_commands.Sort((ConstructionBarCommand x, ConstructionBarCommand y) => x.uiOrder.CompareTo(y.uiOrder));
		}

		private void Update()
		{
			if (!CanHandleHotkeys())
			{
				return;
			}

			ManageMouseClosing();
			foreach (ConstructionBarCommand command in _commands)
			{
				if (command.hotkeyButton != null && InputManager.GetButtonDown(command.hotkeyButton))
				{
					command.Execute(true);
					// Only the first pressed hotkey in uiOrder runs this frame.
					break;
				}
			}
		}

		private void ManageMouseClosing()
		{
			if (closeWithMouseButton >= 0 && !Utils.IsPointerOverUI())
			{
				if (Input.GetMouseButtonDown(closeWithMouseButton))
				{
					_draggedLastFrame = false;
				}
				else if (Input.GetMouseButtonUp(closeWithMouseButton))
				{
					// A press and release with no pointer movement while held counts as a click
					// and closes the menu; a drag leaves _draggedLastFrame true, so the menu stays
					// open.
					if (!_draggedLastFrame)
					{
						constructionBar.menu.Close();
					}
					_draggedLastFrame = false;
				}
				if (Input.GetMouseButton(closeWithMouseButton) && InputManager.pointerMoved)
				{
					_draggedLastFrame = true;
				}
			}
		}

		private bool CanHandleHotkeys()
		{
			if (!InputManager.instance.isInputLocked && (!(MainMenu.instance != null) || !MainMenu.instance.isActive) && !TutorialManager.instance.isTutorialActive)
			{
				return !Utils.IsInputtingTextToUI();
			}
			return false;
		}
	}
}
