// Stands in for the Unity engine's EventSystem: the scene's one pointer/selection hub.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The first enabled EventSystem becomes <see cref="current"/>. No pointer device exists here: the pointer
	/// is over a UI object only while the host or a test says which (<see cref="pointerOverGameObject"/>), and
	/// only counts when an active raycaster on or above that object lets the pointer hit it. A left button pressed and
	/// released over the same such object clicks it: its nearest IPointerClickHandlers, on it or above it, get the click.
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

		private GameObject _pressed;

		protected virtual void Update()
		{
			GameObject over = IsPointerOverGameObject() ? pointerOverGameObject : null;
			if (Input.GetMouseButtonDown(0))
			{
				_pressed = over;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				for (Transform target = over != null && over == _pressed ? over.transform : null; target != null; target = target.parent)
				{
					IPointerClickHandler[] handlers = target.GetComponents<IPointerClickHandler>();
					foreach (IPointerClickHandler handler in handlers)
						handler.OnPointerClick(new PointerEventData(this) { button = PointerEventData.InputButton.Left });
					if (handlers.Length > 0)
						break;
				}
				_pressed = null;
			}
		}

		public bool IsPointerOverGameObject()
		{
			return pointerOverGameObject != null && pointerOverGameObject.activeInHierarchy && BaseRaycaster.CanHit(pointerOverGameObject);
		}
	}
}
