namespace BelnoTor
{
	/// <summary>
	/// A building that can be linked to a warehouse that stores for it.
	/// </summary>
	public interface IWarehouseClient
	{
		Warehouse warehouse { get; set; }

		/// <summary>
		/// How many delivery cycles the building stays linked to its warehouse.
		/// </summary>
		int cycles { get; set; }
		bool canUseProductDistributor { get; }
	}
}
