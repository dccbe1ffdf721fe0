using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Reads input buttons, and keeps which handlers claim which buttons while they are active.
	/// </summary>
	public class InputManager : ManagerBehaviour<InputManager>
	{
		private class DefaultBlocker : IInputButtonBlockHandler
		{
			public bool ShouldBlock(InputButton button)
			{
				return true;
			}
		}

		/// <summary>
		/// A handler that blocks whatever it is registered for.
		/// </summary>
		public static readonly IInputButtonBlockHandler defaultBlocker = new InputManager.DefaultBlocker();

		private readonly Dictionary<InputButton, List<IInputButtonBlockHandler>> _blockHandlers = new Dictionary<InputButton, List<IInputButtonBlockHandler>>();

		public bool isInputLocked { get; private set; }

		public static bool IsInputLocked
		{
			get
			{
				InputManager manager = ManagerBehaviour<InputManager>.instance;
				return manager != null && manager.isInputLocked;
			}
		}

		public void LockInput()
		{
			this.isInputLocked = true;
		}

		public void UnlockInput()
		{
			this.isInputLocked = false;
		}

		public static Vector3 pointerPosition
		{
			get
			{
				return Input.mousePosition;
			}
		}

		public static bool GetButton(InputButton button)
		{
			if (button == null)
			{
				return false;
			}
			foreach (KeyCode key in button.keys)
			{
				if (Input.GetKey(key))
				{
					return true;
				}
			}
			return !string.IsNullOrEmpty(button.unityButtonKey) && !Mathf.Approximately(Input.GetAxisRaw(button.unityButtonKey), 0f);
		}

		public static bool GetButtonDown(InputButton button)
		{
			if (button == null)
			{
				return false;
			}
			foreach (KeyCode key in button.keys)
			{
				if (Input.GetKeyDown(key))
				{
					return true;
				}
			}
			return false;
		}

		public static float GetAxisRaw(InputButton button)
		{
			if (button == null || string.IsNullOrEmpty(button.unityButtonKey))
			{
				return 0f;
			}
			return Input.GetAxisRaw(button.unityButtonKey);
		}

		public void SetBlockHandler(IInputButtonBlockHandler handler, params InputButton[] buttons)
		{
			foreach (InputButton button in buttons)
			{
				if (button == null)
				{
					continue;
				}
				List<IInputButtonBlockHandler> handlers;
				if (!this._blockHandlers.TryGetValue(button, out handlers))
				{
					handlers = new List<IInputButtonBlockHandler>();
					this._blockHandlers[button] = handlers;
				}
				handlers.Add(handler);
			}
		}

		public void RemoveBlockHandler(IInputButtonBlockHandler handler, params InputButton[] buttons)
		{
			foreach (InputButton button in buttons)
			{
				List<IInputButtonBlockHandler> handlers;
				if (button != null && this._blockHandlers.TryGetValue(button, out handlers))
				{
					handlers.Remove(handler);
				}
			}
		}

		/// <summary>
		/// True when a handler registered for the button blocks it.
		/// </summary>
		public bool IsBlocked(InputButton button)
		{
			List<IInputButtonBlockHandler> handlers;
			if (button == null || !this._blockHandlers.TryGetValue(button, out handlers))
			{
				return false;
			}
			foreach (IInputButtonBlockHandler handler in handlers)
			{
				if (handler.ShouldBlock(button))
				{
					return true;
				}
			}
			return false;
		}
	}
}
