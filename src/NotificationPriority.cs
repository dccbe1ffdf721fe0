namespace BelnoTor
{
	/// <summary>
	/// How urgent a notice is.
	/// </summary>
	public enum NotificationPriority
	{
		Low,
		Normal,
		High
	}
}
