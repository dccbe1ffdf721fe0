using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The camera mode of a running tutorial; its zoom is set by the tutorial steps, from 0 (closest)
	/// to 1 (farthest).
	/// </summary>
	public class LockedCameraMode : CameraManager.CameraMode
	{
		private float _normalizedZoom;

		public float normalizedZoom
		{
			get { return _normalizedZoom; }
			set { _normalizedZoom = Mathf.Clamp01(value); }
		}

		public static implicit operator bool(LockedCameraMode mode)
		{
			return mode != null;
		}
	}
}
