namespace BelnoTor
{
	/// <summary>
	/// Ways the player moves the camera.
	/// </summary>
	public enum CameraManipulationType
	{
		Move,
		Rotate,
		Zoom
	}
}
