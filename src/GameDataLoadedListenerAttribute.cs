using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a game data type whose assets are told that the game data has loaded; lower orders
	/// are told first.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class GameDataLoadedListenerAttribute : Attribute
	{
		public GameDataLoadedListenerAttribute(int executionOrder = 0)
		{
			this.executionOrder = executionOrder;
		}

		public int executionOrder { get; }
	}
}
