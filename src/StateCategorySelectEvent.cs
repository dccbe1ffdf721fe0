namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the player selects a product category in the state panel.
	/// </summary>
	public struct StateCategorySelectEvent
	{
		public readonly DataCategory category;

		public StateCategorySelectEvent(DataCategory category)
		{
			this.category = category;
		}
	}
}
