// Stands in for the Unity engine's PhysicsRaycaster: on a camera, it lets the pointer hit the colliders of the world, so a
// left click (pressed and released over the same object, not over the UI) reaches the IPointerClickHandler components of
// the object whose collider the camera's ray through the pointer hits first, or of its nearest parent that has any.
namespace UnityEngine.EventSystems
{
	public class PhysicsRaycaster : BaseRaycaster
	{
		private GameObject _pressed;

		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				_pressed = ClickHandlerUnderPointer();
			}
			else if (Input.GetMouseButtonUp(0))
			{
				GameObject released = ClickHandlerUnderPointer();
				if (released != null && released == _pressed)
				{
					var eventData = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = Input.mousePosition };
					foreach (IPointerClickHandler handler in released.GetComponents<IPointerClickHandler>())
						handler.OnPointerClick(eventData);
				}
				_pressed = null;
			}
		}

		private GameObject ClickHandlerUnderPointer()
		{
			Camera camera = GetComponent<Camera>();
			if ((EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) || camera == null)
				return null;
			if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.PositiveInfinity, ~0))
				return null;
			for (Transform target = hit.collider.transform; target != null; target = target.parent)
			{
				if (target.GetComponent<IPointerClickHandler>() != null)
					return target.gameObject;
			}
			return null;
		}
	}
}
