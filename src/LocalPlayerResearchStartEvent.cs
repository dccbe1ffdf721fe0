namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the local player starts researching an unlock, queued or bought with points.
	/// </summary>
	public struct LocalPlayerResearchStartEvent
	{
		public readonly TechTreeUnlock unlock;
		public readonly bool unlockedFromPoints;

		public LocalPlayerResearchStartEvent(TechTreeUnlock unlock, bool unlockedFromPoints)
		{
			this.unlock = unlock;
			this.unlockedFromPoints = unlockedFromPoints;
		}
	}
}
