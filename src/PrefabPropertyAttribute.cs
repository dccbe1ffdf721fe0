using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a field that refers to a prefab, not to an object of the scene.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class PrefabPropertyAttribute : Attribute
	{
	}
}
