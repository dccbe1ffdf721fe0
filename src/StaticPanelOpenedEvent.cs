namespace BelnoTor
{
	/// <summary>
	/// Dispatched when one of the fixed panels of the game screen opens.
	/// </summary>
	public struct StaticPanelOpenedEvent
	{
		public StaticPanelOpenedEvent(StaticPanelType panelType)
		{
			this.panelType = panelType;
		}

		public readonly StaticPanelType panelType;
	}
}
