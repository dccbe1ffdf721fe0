namespace BelnoTor
{
	/// <summary>
	/// How a stat's value is counted: in whole numbers or as a fraction.
	/// </summary>
	public enum StatType
	{
		INT,
		FLOAT
	}
}
