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

		/// <summary>
		/// The keys a button is bound to now, which may differ from its defaults.
		/// </summary>
		public class InputEntry
		{
			public Key[] keys;
		}

		private readonly Dictionary<InputButton, List<IInputButtonBlockHandler>> _blockHandlers = new Dictionary<InputButton, List<IInputButtonBlockHandler>>();

		private readonly Dictionary<InputButton, InputEntry> _inputMap = new Dictionary<InputButton, InputEntry>();

		private readonly InputSerializer _serializer = new InputSerializer();

		/// <summary>
		/// Binds every button of the game data to its default keys, then applies the bindings the
		/// player changed at an earlier start.
		/// </summary>
		protected override void InitializeSingletonInstance()
		{
			base.InitializeSingletonInstance();
			var buttonsByName = new Dictionary<string, InputButton>();
			if (GameData.instance)
			{
				foreach (InputButton button in GameData.instance.GetAssets<InputButton>())
				{
					buttonsByName[button.name] = button;
					this._inputMap[button] = new InputEntry { keys = button.keys };
				}
			}
			this._serializer.Initialize();
			this._serializer.LoadFromDisk(buttonsByName, this._inputMap);
		}

		/// <summary>
		/// The keys the button is bound to now: the player's binding, else its defaults.
		/// </summary>
		public static Key[] GetKeys(InputButton buttonData)
		{
			InputManager manager = ManagerBehaviour<InputManager>.instance;
			InputEntry entry;
			return manager != null && manager._inputMap.TryGetValue(buttonData, out entry) ? entry.keys : buttonData.keys;
		}

		/// <summary>
		/// Binds the button to other keys and saves the bindings that differ from the defaults.
		/// </summary>
		public void SetKeys(InputButton button, Key[] keys)
		{
			this._inputMap[button] = new InputEntry { keys = keys };
			this._serializer.SaveOverridesToDisk(this._inputMap);
		}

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

		/// <summary>
		/// True when the pointer moved since the last frame.
		/// </summary>
		public static bool pointerMoved { get; private set; }

		private Vector3 _lastPointerPosition;

		private void Update()
		{
			Vector3 position = Input.mousePosition;
			InputManager.pointerMoved = position != this._lastPointerPosition;
			this._lastPointerPosition = position;
		}

		public static bool GetButton(InputButton buttonData)
		{
			if (buttonData == null)
			{
				return false;
			}
			foreach (Key key in GetKeys(buttonData))
			{
				if (Input.GetKey(key.keyCode))
				{
					return true;
				}
			}
			return !string.IsNullOrEmpty(buttonData.unityButtonKey) && !Mathf.Approximately(Input.GetAxisRaw(buttonData.unityButtonKey), 0f);
		}

		public static bool GetButtonDown(InputButton buttonData)
		{
			if (buttonData == null)
			{
				return false;
			}
			foreach (Key key in GetKeys(buttonData))
			{
				if (Input.GetKeyDown(key.keyCode))
				{
					return true;
				}
			}
			return false;
		}

		public static float GetAxisRaw(InputButton buttonData)
		{
			if (buttonData == null || string.IsNullOrEmpty(buttonData.unityButtonKey))
			{
				return 0f;
			}
			return Input.GetAxisRaw(buttonData.unityButtonKey);
		}

		/// <summary>
		/// True when the button is bound to at least one key.
		/// </summary>
		public static bool HasKey(InputButton buttonData)
		{
			return buttonData != null && GetKeys(buttonData) != null && GetKeys(buttonData).Length > 0;
		}

		/// <summary>
		/// The button's display name, or else its keys joined with " / ".
		/// </summary>
		public static string ToString(InputButton buttonData)
		{
			if (!string.IsNullOrEmpty(buttonData.displayName))
			{
				return buttonData.displayName;
			}
			return string.Join(" / ", System.Array.ConvertAll(GetKeys(buttonData), (Key key) => key.ToString()));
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
