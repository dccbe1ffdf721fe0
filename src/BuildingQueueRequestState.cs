namespace BelnoTor
{
	/// <summary>
	/// Outcome of one building queue request.
	/// </summary>
	public enum BuildingQueueRequestState
	{
		SUCCESS,
		FAILED
	}
}
