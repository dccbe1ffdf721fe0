// Stands in for the Unity engine's BaseEventData: an event passed to UI handlers.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public bool used { get; private set; }

		public GameObject selectedObject
		{
			get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
			set
			{
				if (eventSystem != null)
					eventSystem.SetSelectedGameObject(value);
			}
		}

		public void Use()
		{
			used = true;
		}
	}
}
