namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the game speed changes; userChanged tells whether the player changed it.
	/// </summary>
	public struct SpeedChangeEvent
	{
		public readonly bool userChanged;

		public SpeedChangeEvent(bool userChanged)
		{
			this.userChanged = userChanged;
		}
	}
}
