using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One notice shown to the player, made from a specification.
	/// </summary>
	public class Notification
	{
		public NotificationSpecification specification { get; }

		/// <summary>
		/// The object the notice points at, or null.
		/// </summary>
		public Component context { get; }

		public string message { get; }

		public GameDate date { get; }

		/// <summary>
		/// The world event the notice tells of, or null; opening the notice tells the game so.
		/// </summary>
		public StaticWorldEventData worldEvent { get; set; }

		public Notification(NotificationSpecification specification, Component context, string message, GameDate date)
		{
			this.specification = specification;
			this.context = context;
			this.message = message;
			this.date = date;
		}

		/// <summary>
		/// The specification's message with the arguments put in; one that does not format is
		/// shown as it is.
		/// </summary>
		public static string FormatMessage(NotificationSpecification specification, object[] args)
		{
			string message = specification ? specification.message : null;
			if (string.IsNullOrEmpty(message))
			{
				return string.Join(" ", args);
			}

			try
			{
				return string.Format(message, args);
			}
			catch (FormatException)
			{
				return message;
			}
		}
	}
}
