using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a string field of a localized type that is no text to translate (an id or key).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class NonLocalizedFieldAttribute : Attribute
	{
	}
}
