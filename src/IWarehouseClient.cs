namespace BelnoTor
{
	/// <summary>
	/// A building that can be linked to a warehouse that stores for it.
	/// </summary>
	public interface IWarehouseClient
	{
		Warehouse warehouse { get; set; }

		/// <summary>
		/// How many deliveries a day the building makes with its warehouse.
		/// </summary>
		int cycles { get; set; }
		bool canUseProductDistributor { get; }
	}
}
