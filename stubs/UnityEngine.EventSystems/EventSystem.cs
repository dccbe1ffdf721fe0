// Stands in for the Unity engine's EventSystem: the scene's one pointer/selection hub.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The first enabled EventSystem becomes <see cref="current"/>. No pointer device exists here: the pointer
	/// is over a UI object only while the host or a test says which (<see cref="pointerOverGameObject"/>), and
	/// only counts when an active raycaster on or above that object lets the pointer hit it.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		/// <summary>The UI object under the pointer, or null when the pointer is over the world.</summary>
		public GameObject pointerOverGameObject { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		protected virtual void OnEnable()
		{
			if (current == null)
				current = this;
		}

		protected virtual void OnDisable()
		{
			if (current == this)
				current = null;
		}

		public bool IsPointerOverGameObject()
		{
			return pointerOverGameObject != null && pointerOverGameObject.activeInHierarchy && BaseRaycaster.CanHit(pointerOverGameObject);
		}
	}
}
