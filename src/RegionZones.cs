namespace BelnoTor
{
	/// <summary>
	/// The two zones an AI player builds in within one region.
	/// </summary>
	public class RegionZones
	{
		public RegionZones(RegionZone industrialZone, RegionZone ruralZone)
		{
			this.industrialZone = industrialZone;
			this.ruralZone = ruralZone;
		}

		public RegionZone industrialZone { get; }
		public RegionZone ruralZone { get; }

		/// <summary>
		/// The zone the building stands in, the industrial zone first; null when in neither.
		/// </summary>
		public bool FindBuildingZone(Building building, out RegionZone zone)
		{
			zone = industrialZone.Contains(building) ? industrialZone : ruralZone.Contains(building) ? ruralZone : null;
			return zone != null;
		}

		public float GetDailyProduction(ProductDefinition product)
		{
			return industrialZone.GetDailyProduction(product) + ruralZone.GetDailyProduction(product);
		}

		public float GetDailyConsumption(ProductDefinition product)
		{
			return industrialZone.GetDailyConsumption(product) + ruralZone.GetDailyConsumption(product);
		}
	}
}
