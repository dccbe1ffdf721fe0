// Stand-in for UnityEngine.RectTransformUtility: conversions between world and screen points.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>Screen point of a world point; without a camera (overlay canvas) the world x and y are the screen point.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
