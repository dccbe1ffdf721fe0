using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// On a network piece's model, gives the height vehicles drive at on that piece, e.g. on a ramp.
	/// </summary>
	public class ConnectivityVisualizationSpecialHeightPlane : MonoBehaviour
	{
		public float height;
	}
}
