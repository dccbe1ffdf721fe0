namespace BelnoTor
{
	/// <summary>
	/// One dispatch slot of a warehouse panel: the building the warehouse sends products to, or
	/// none while the slot is empty.
	/// </summary>
	public class WarehouseDispatchViewModel
	{
		public Building destination { get; set; }
	}
}
