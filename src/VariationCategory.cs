using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A kind of visualization variation, e.g. a resource node being constructed; known by its
	/// asset name.
	/// </summary>
	public class VariationCategory : ScriptableObject
	{
	}
}
