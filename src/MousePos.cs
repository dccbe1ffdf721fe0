using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The tile under the mouse pointer: where the main camera's ray through the pointer meets
	/// the ground plane. -1 when it meets none or misses the map.
	/// </summary>
	public static class MousePos
	{
		public static int tileX
		{
			get
			{
				return MousePos.GetCoordinates().x;
			}
		}

		public static int tileY
		{
			get
			{
				return MousePos.GetCoordinates().y;
			}
		}

		public static int tileIndex
		{
			get
			{
				Int2 coordinates = MousePos.GetCoordinates();
				return Tile.IsValid(coordinates) ? Tile.GetIndex(coordinates) : -1;
			}
		}

		private static Int2 GetCoordinates()
		{
			Camera camera = Camera.main;
			if (camera == null)
			{
				return new Int2(-1, -1);
			}
			Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			if (Mathf.Approximately(ray.direction.y, 0f))
			{
				return new Int2(-1, -1);
			}
			float distance = -ray.origin.y / ray.direction.y;
			if (distance < 0f)
			{
				return new Int2(-1, -1);
			}
			return Tile.GetCoordinates(ray.origin + ray.direction * distance);
		}
	}
}
