namespace BelnoTor
{
	/// <summary>
	/// How TerraformingEditMode reshapes the selected edges: level them to one height, or raise or
	/// lower them all by the same amount.
	/// </summary>
	public enum TerraformingMode
	{
		FLATTEN,
		OFFSET
	}
}
