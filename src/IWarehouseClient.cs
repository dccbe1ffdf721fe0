namespace BelnoTor
{
	/// <summary>
	/// A building that can be linked to a warehouse that stores for it.
	/// </summary>
	public interface IWarehouseClient
	{
		Warehouse warehouse { get; }
		bool canUseProductDistributor { get; }
	}
}
