using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks the static method that creates an entity; the savegame calls it with the stored constructor parameters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SavegameEntityConstructorAttribute : Attribute
	{
	}
}
