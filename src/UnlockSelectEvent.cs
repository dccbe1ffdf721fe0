namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the player selects an unlock in the tech tree.
	/// </summary>
	public struct UnlockSelectEvent
	{
		public readonly TechTreeUnlock unlock;

		public UnlockSelectEvent(TechTreeUnlock unlock)
		{
			this.unlock = unlock;
		}
	}
}
