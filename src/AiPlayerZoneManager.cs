using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The regions an AI player lays out its production zones in.
	/// </summary>
	public class AiPlayerZoneManager : ActorComponent
	{
		private readonly List<Region> _regions = new List<Region>();

		public void AddRegion(Region region)
		{
			if (!_regions.Contains(region))
			{
				_regions.Add(region);
			}
		}

		public void RemoveRegion(Region region)
		{
			_regions.Remove(region);
		}
	}
}
