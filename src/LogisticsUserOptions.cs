using System;

namespace BelnoTor
{
	/// <summary>
	/// How a building takes part in deliveries.
	/// </summary>
	[Flags]
	public enum LogisticsUserOptions
	{
		None = 0,

		/// <summary>
		/// Products go to warehouses by themselves, without hand-set destinations.
		/// </summary>
		AUTO_WH = 1,

		/// <summary>
		/// Warehouses may deliver to the building.
		/// </summary>
		AllowWarehouseInput = 2,

		/// <summary>
		/// No products leave the building.
		/// </summary>
		ExportingForbidden = 4
	}
}
