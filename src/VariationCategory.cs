using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A kind of visualization variation, e.g. a resource node being constructed; known by its
	/// asset name.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Visuals/Variation Category")]
	public class VariationCategory : ScriptableObject
	{
	}
}
