using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a component whose [SavegameSerialized] fields are stored with the entity that holds it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SavegameEntityComponentAttribute : Attribute
	{
	}
}
