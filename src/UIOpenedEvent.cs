using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a window opens; its controller's name names the window.
	/// </summary>
	public struct UIOpenedEvent
	{
		public UIOpenedEvent(Component windowController)
		{
			this.windowController = windowController;
		}

		public readonly Component windowController;
	}
}
