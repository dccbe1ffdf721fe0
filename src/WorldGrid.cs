namespace BelnoTor
{
	/// <summary>
	/// The map overlay that shows the tile grid.
	/// </summary>
	public class WorldGrid : MapOverlay
	{
	}
}
