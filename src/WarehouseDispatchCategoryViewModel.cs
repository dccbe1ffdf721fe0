namespace BelnoTor
{
	/// <summary>
	/// One group of a warehouse's dispatch list, shown expanded or collapsed.
	/// </summary>
	public class WarehouseDispatchCategoryViewModel
	{
		public DispatchCategoryType categoryType { get; set; }

		public bool isEmpty { get; set; }

		public bool expanded { get; set; }
	}
}
