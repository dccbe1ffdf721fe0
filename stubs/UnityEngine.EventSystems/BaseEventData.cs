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
	}
}
