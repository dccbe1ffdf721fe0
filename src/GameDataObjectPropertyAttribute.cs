using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a field that refers to assets of the game data: of the given type (else the field's
	/// own), taken from the named game data list (else any).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class GameDataObjectPropertyAttribute : Attribute
	{
		public GameDataObjectPropertyAttribute()
		{
		}

		public GameDataObjectPropertyAttribute(string gameDataGroup)
		{
			this.gameDataGroup = gameDataGroup;
		}

		public GameDataObjectPropertyAttribute(Type type, string gameDataGroup = null)
		{
			this.type = type;
			this.gameDataGroup = gameDataGroup;
		}

		public Type type { get; }

		public string gameDataGroup { get; }
	}
}
