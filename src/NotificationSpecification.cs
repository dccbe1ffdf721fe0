using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Template of a notice: its icon, and its text with places for the notice's arguments.
	/// </summary>
	[SavegameGameDataObject]
	public class NotificationSpecification : ScriptableObject
	{
		public SVGAsset icon;

		public string description;

		/// <summary>
		/// Format string; {0}, {1}, ... take the notice's arguments.
		/// </summary>
		public string message;

		public bool dismissWhenClicked;

		public NotificationCategorySpecification category;

		public NotificationPriority priority;
	}
}
