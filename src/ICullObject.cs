namespace BelnoTor
{
	/// <summary>
	/// A component CullManager hides when it is too far from the camera.
	/// </summary>
	public interface ICullObject
	{
	}
}
