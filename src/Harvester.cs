namespace BelnoTor
{
	/// <summary>
	/// Building that gathers from resource nodes within radius tiles.
	/// </summary>
	public class Harvester : BuildingBehaviour
	{
		public int radius;
	}
}
