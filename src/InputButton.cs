using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A game action bound to keys, or to an input axis named unityButtonKey.
	/// </summary>
	public class InputButton : ScriptableObject
	{
		public string unityButtonKey;

		public ButtonCategory category;

		public Key[] keys = new Key[0];

		public float sensitivity = 1000;

		public string displayName;

		public string description;

		public int uiOrder;

		/// <summary>
		/// Only meant for development builds.
		/// </summary>
		public bool debugButton;
	}
}
