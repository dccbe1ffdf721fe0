namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a map overlay is shown.
	/// </summary>
	public struct MapOverlayShowedEvent
	{
		public MapOverlayShowedEvent(string overlayID)
		{
			this.overlayID = overlayID;
		}

		public readonly string overlayID;
	}
}
