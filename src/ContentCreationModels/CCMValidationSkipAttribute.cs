using System;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Leaves a content model out of validation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public class CCMValidationSkipAttribute : Attribute
	{
	}
}
