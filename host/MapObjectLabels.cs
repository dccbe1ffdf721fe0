using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>
	/// Stands in for the renderer's labels over the map's objects (the renderer is not rebuilt): it
	/// keeps which labels mode the map shows, and the map's labels button cycles it, telling the game
	/// that the player switched the mode.
	/// </summary>
	public class MapObjectLabels : MonoBehaviour
	{
		/// <summary>How many labels modes the button cycles through.</summary>
		public const int Modes = 3;

		public int mode;

		public void CycleMode()
		{
			mode = (mode + 1) % Modes;
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new ObjectLabelsModeToggledEvent());
		}
	}
}
