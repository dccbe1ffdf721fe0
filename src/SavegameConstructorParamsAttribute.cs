using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks the field holding the parameters that the [SavegameEntityConstructor] was called with.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SavegameConstructorParamsAttribute : Attribute
	{
	}
}
