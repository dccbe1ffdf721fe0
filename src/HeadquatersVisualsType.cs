namespace BelnoTor
{
	/// <summary>
	/// Older way of naming a headquarters appearance, kept so old savegames still read.
	/// </summary>
	public enum HeadquatersVisualsType
	{
		Default
	}
}
