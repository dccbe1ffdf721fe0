using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a fullscreen panel opens.
	/// </summary>
	public struct FullscreenPanelOpenEvent
	{
		public readonly GameObject panelGameObject;

		public FullscreenPanelOpenEvent(GameObject panelGameObject)
		{
			this.panelGameObject = panelGameObject;
		}
	}
}
