using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Scene object that shows snow in winter.
	/// </summary>
	public class SnowController : MonoBehaviour
	{
	}
}
