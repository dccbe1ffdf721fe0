// Stand-in for UnityEngine.Input: no device here; keys, buttons, pointer and axes are what the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Nothing is pressed unless <see cref="SetKey"/>/<see cref="SetMouseButton"/> say so. A press or release set
	/// between frames counts as happening at the start of the next frame, so GetKeyDown/GetKeyUp are true during
	/// exactly that frame, as in the engine.
	/// </summary>
	public static class Input
	{
		private struct KeyState
		{
			public bool held;
			public int changedFrame;
		}

		private static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }

		public static Vector2 mouseScrollDelta { get; private set; }

		/// <summary>Host/test side: presses (true) or releases (false) a key; mouse buttons are KeyCode.Mouse0 and up.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			keys.TryGetValue(key, out KeyState state);
			if (state.held == pressed)
				return;
			keys[key] = new KeyState { held = pressed, changedFrame = Time.frameCount + 1 };
		}

		/// <summary>Host/test side: presses or releases mouse button 0 (left), 1 (right) or 2 (middle).</summary>
		public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

		/// <summary>Host/test side: moves the pointer (pixels from the bottom left of the screen).</summary>
		public static void SetMousePosition(Vector3 position) => mousePosition = position;

		/// <summary>Host/test side: sets the scroll wheel delta.</summary>
		public static void SetMouseScrollDelta(Vector2 delta) => mouseScrollDelta = delta;

		/// <summary>Host/test side: sets a named virtual axis (e.g. "Horizontal", "Mouse ScrollWheel").</summary>
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;

		public static bool GetKey(KeyCode key)
		{
			if (!keys.TryGetValue(key, out KeyState state))
				return false;
			// A change that has not happened yet (set for the next frame) leaves the previous state in force.
			return state.changedFrame <= Time.frameCount ? state.held : !state.held;
		}

		public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out KeyState state) && state.held && state.changedFrame == Time.frameCount;

		public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out KeyState state) && !state.held && state.changedFrame == Time.frameCount;

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
	}
}
