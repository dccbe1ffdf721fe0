namespace BelnoTor
{
	/// <summary>
	/// What the values of an analysis item count.
	/// </summary>
	public enum AnalysisItemType
	{
		Products,
		Money
	}
}
