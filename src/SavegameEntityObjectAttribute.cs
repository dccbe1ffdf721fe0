using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a class whose objects the savegame stores as entities, rebuilt through their [SavegameEntityConstructor].
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SavegameEntityObjectAttribute : Attribute
	{
	}
}
