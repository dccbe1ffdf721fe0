// Stand-in for UnityEngine.Screen and UnityEngine.Cursor: a screen of a set size and a cursor that remembers its image.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1920;

		public static int height { get; private set; } = 1080;
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public static class Cursor
	{
		/// <summary>The image last set (null for the system arrow), its hotspot and mode.</summary>
		public static Texture2D texture { get; private set; }

		public static Vector2 hotspot { get; private set; }

		public static CursorMode mode { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
			mode = cursorMode;
		}
	}
}
