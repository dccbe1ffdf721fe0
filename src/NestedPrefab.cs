using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Marks a child object that is an instance of another prefab; building previews leave such children out.
	/// </summary>
	public class NestedPrefab : MonoBehaviour
	{
		public GameObject prefab;
	}
}
