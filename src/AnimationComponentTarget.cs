using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Marker telling FindTarget in animations below it to look for their targets on this object.
	/// </summary>
	public class AnimationComponentTarget : MonoBehaviour
	{
	}
}
