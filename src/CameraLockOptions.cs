using System;

namespace BelnoTor
{
	/// <summary>
	/// What a tutorial step keeps the player from doing with the camera.
	/// </summary>
	[Flags]
	public enum CameraLockOptions
	{
		None = 0,
		Movement = 1,
		Rotation = 2,
		Zoom = 4
	}
}
