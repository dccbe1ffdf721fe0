using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a list of entities that the savegame stores and rebuilds as a whole.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SavegameEntityListAttribute : Attribute
	{
	}
}
