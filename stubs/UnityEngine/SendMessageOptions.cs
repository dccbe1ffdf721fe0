// Stands in for the Unity engine's SendMessageOptions enum.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
