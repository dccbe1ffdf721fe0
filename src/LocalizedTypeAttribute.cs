using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a type whose string fields are texts to translate.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class LocalizedTypeAttribute : Attribute
	{
	}
}
