using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's notifications panel: a row for each notice that NotificationManager adds,
	/// newest last. Clicking a row opens the notice; opening a world event's notice tells the game
	/// (WorldEventNotificationOpenedEvent), which tutorial steps and help cards wait for.
	/// </summary>
	public static class NotificationsUi
	{
		public static void Build()
		{
			var panel = new GameObject("Notifications");
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<NotificationAddedEvent>(panel, e => AddRow(panel, e.notification));
		}

		private static void AddRow(GameObject panel, Notification notification)
		{
			Button row = new GameObject("Notification").AddComponent<Button>();
			row.transform.SetParent(panel.transform, false);
			TMPro.TextMeshProUGUI text = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
			text.transform.SetParent(row.transform, false);
			text.text = notification.message;
			row.onClick.AddListener(() =>
			{
				if (notification.worldEvent)
				{
					ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new WorldEventNotificationOpenedEvent(notification.worldEvent));
				}
			});
		}
	}
}
