/*
 * Builds each notice from a specification and its format arguments, stamped with the current game
 * day. The notice is then appended, logged and announced through a NotificationAddedEvent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Keeps the notices shown to the local player, newest last.
	/// </summary>
	public class NotificationManager : ManagerBehaviour<NotificationManager>
	{
		private readonly List<Notification> _notifications = new List<Notification>();

		/// <summary>
		/// Callers get a ReadOnlyList wrapper, not the underlying list itself.
		/// </summary>
		public ReadOnlyList<Notification> notifications => new ReadOnlyList<Notification>(_notifications);

		public Notification AddNotification(NotificationSpecification specification, Component context, params object[] args)
		{
			Notification notification = new Notification(specification, context, Notification.FormatMessage(specification, args), TimeManager.instance.today);
			_notifications.Add(notification);
			Debug.Log("Notification: " + notification.message);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new NotificationAddedEvent(notification));
			return notification;
		}
	}
}
