using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A window opened for one object of the world, such as a building's panel.
	/// </summary>
	public class ContextBasedUI : MonoBehaviour
	{
		public GameObject context;
	}
}
