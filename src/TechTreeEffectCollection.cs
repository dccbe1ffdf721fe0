using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Holds tech tree effects as components of its object (and children), as mod content adds
	/// them.
	/// </summary>
	public class TechTreeEffectCollection : MonoBehaviour
	{
	}
}
