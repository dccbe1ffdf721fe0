using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A category notices are grouped under, with its shown name.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Notification Category Specification")]
	[SavegameGameDataObject]
	public class NotificationCategorySpecification : ScriptableObject
	{
		public string categoryName;
	}
}
