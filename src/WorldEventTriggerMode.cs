namespace BelnoTor
{
	/// <summary>
	/// Periodic events enter the monthly random pools; manual ones are only fired by name or data.
	/// </summary>
	public enum WorldEventTriggerMode
	{
		periodic,
		manual
	}
}
