namespace BelnoTor
{
	/// <summary>
	/// The groups a warehouse's dispatch list is split into; NONE is no group.
	/// </summary>
	public enum DispatchCategoryType
	{
		NONE = 0,
		INCOMING,
		OUTGOING
	}
}
