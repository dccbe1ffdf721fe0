using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A vehicle prefab of the game data, as picked by world event vehicle filters.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "vehicles")]
	public class Vehicle : MonoBehaviour
	{
		/// <summary>
		/// Name of the connectivity network the vehicle drives on.
		/// </summary>
		public string networkName;
	}
}
