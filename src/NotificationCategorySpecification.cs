using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A category notices are grouped under, with its shown name.
	/// </summary>
	[SavegameGameDataObject]
	public class NotificationCategorySpecification : ScriptableObject
	{
		public string categoryName;
	}
}
