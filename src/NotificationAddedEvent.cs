namespace BelnoTor
{
	/// <summary>
	/// Dispatched by NotificationManager when a notification is added.
	/// </summary>
	public struct NotificationAddedEvent
	{
		public readonly Notification notification;

		public NotificationAddedEvent(Notification notification)
		{
			this.notification = notification;
		}
	}
}
