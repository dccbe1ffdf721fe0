using System;

namespace BelnoTor
{
	/// <summary>
	/// An event difficulty choice: the effect difficulty index (0 easy, 1 normal, 2 hard) and the
	/// factor on the chance of events.
	/// </summary>
	[Serializable]
	public class WorldEventDifficultyValue
	{
		public int effect = 1;
		public float chanceModifier = 1f;
	}
}
