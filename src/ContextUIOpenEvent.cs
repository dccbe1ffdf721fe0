namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a window opens for an object of the world.
	/// </summary>
	public struct ContextUIOpenEvent
	{
		public ContextUIOpenEvent(ContextBasedUI ui)
		{
			this.ui = ui;
		}

		public readonly ContextBasedUI ui;
	}
}
