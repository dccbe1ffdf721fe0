using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A game action bound to keys, or to an input axis named unityButtonKey.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Input Button")]
	public class InputButton : ScriptableObject
	{
		public string unityButtonKey;

		public KeyCode[] keys = new KeyCode[0];

		public string displayName;
	}
}
