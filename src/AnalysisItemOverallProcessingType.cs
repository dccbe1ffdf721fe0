namespace BelnoTor
{
	/// <summary>
	/// How the logged values of an analysis item make its overall figure.
	/// </summary>
	public enum AnalysisItemOverallProcessingType
	{
		Sum,
		Average
	}
}
