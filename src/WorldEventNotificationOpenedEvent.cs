namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the player opens the notification of a world event.
	/// </summary>
	public struct WorldEventNotificationOpenedEvent
	{
		public readonly StaticWorldEventData eventData;

		public WorldEventNotificationOpenedEvent(StaticWorldEventData eventData)
		{
			this.eventData = eventData;
		}
	}
}
