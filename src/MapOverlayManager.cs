namespace BelnoTor
{
	/// <summary>
	/// Shows at most one map overlay at a time; overlays are its child objects.
	/// </summary>
	public class MapOverlayManager : ManagerBehaviour<MapOverlayManager>
	{
		public MapOverlay currentOverlay { get; private set; }

		public T GetOverlay<T>(string uid) where T : MapOverlay
		{
			foreach (T overlay in base.GetComponentsInChildren<T>(true))
			{
				if (overlay.id == uid)
				{
					return overlay;
				}
			}
			return null;
		}

		/// <summary>
		/// Shows the overlay with the id, hiding the current one, unless the current one is locked, and
		/// tells the game it showed.
		/// </summary>
		public void ShowOverlay(string uid)
		{
			MapOverlay overlay = this.GetOverlay<MapOverlay>(uid);
			if (overlay == null || (this.currentOverlay != null && this.currentOverlay.isLocked && this.currentOverlay != overlay))
			{
				return;
			}
			if (this.currentOverlay != null)
			{
				this.currentOverlay.gameObject.SetActive(false);
			}
			this.currentOverlay = overlay;
			overlay.gameObject.SetActive(true);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new MapOverlayShowedEvent(uid));
		}

		public void HideOverlay()
		{
			if (this.currentOverlay == null || this.currentOverlay.isLocked)
			{
				return;
			}
			this.currentOverlay.gameObject.SetActive(false);
			this.currentOverlay = null;
		}
	}
}
