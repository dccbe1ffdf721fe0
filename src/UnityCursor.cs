using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Sets the mouse cursor image; a null texture brings back the system cursor.
	/// </summary>
	public static class UnityCursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode)
		{
			Cursor.SetCursor(texture, hotspot, mode);
		}
	}
}
