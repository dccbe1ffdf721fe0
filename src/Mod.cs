using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The entry point of a mod's code: each class derived from it in a mod's dll is added as a
	/// component of the mod loader once the dll is loaded.
	/// </summary>
	public abstract class Mod : MonoBehaviour
	{
		/// <summary>
		/// Called right after this mod's dll is loaded, before its assets and content.
		/// </summary>
		public abstract void OnModWasLoaded();

		/// <summary>
		/// Called once every mod's code, assets and content are loaded.
		/// </summary>
		public abstract void OnAllModsLoaded();
	}
}
