// Stands in for the Unity engine's RaycastResult: a UI object that a raycaster's ray hit.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
