using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a plain class whose [SavegameSerialized] fields are stored wherever a field holds one.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class SavegameSpecialSerializedAttribute : Attribute
	{
	}
}
