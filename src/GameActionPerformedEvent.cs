namespace BelnoTor
{
	/// <summary>
	/// Dispatched when an actor performed a game action, e.g. placed a building.
	/// </summary>
	public class GameActionPerformedEvent
	{
		public readonly object action;

		public readonly IActor performer;

		public GameActionPerformedEvent(object action, IActor player)
		{
			this.action = action;
			this.performer = player;
		}
	}
}
