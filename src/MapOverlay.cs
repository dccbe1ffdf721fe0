using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A view drawn over the map, e.g. the tile grid; shown by the MapOverlayManager. A locked
	/// overlay stays until unlocked.
	/// </summary>
	public class MapOverlay : MonoBehaviour
	{
		public string id;

		public bool isLocked { get; private set; }

		public void SetLocked(bool isLocked)
		{
			this.isLocked = isLocked;
		}
	}
}
