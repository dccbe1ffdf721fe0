using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's research: the unlocks queued to be researched, and completing research, which
	/// unlocks the unlock and the ones it requires.
	/// </summary>
	public class TechTreeResearch
	{
		private readonly ITechTreeAgent _agent;

		public List<TechTreeUnlock> queue { get; } = new List<TechTreeUnlock>();

		public TechTreeResearch(ITechTreeAgent agent)
		{
			this._agent = agent;
		}

		public bool IsEnqueuedForResearch(TechTreeUnlock unlock)
		{
			return this.queue.Contains(unlock);
		}

		/// <summary>
		/// Queues the unlock unless it is queued or unlocked already.
		/// </summary>
		public void ResearchUnlock(TechTreeUnlock unlock)
		{
			if (!this.queue.Contains(unlock) && !this._agent.IsUnlocked(unlock))
			{
				this.queue.Add(unlock);
			}
		}

		public void CompleteResearch(TechTreeUnlock unlock)
		{
			this.queue.Remove(unlock);
			this._agent.UnlockChain(unlock);
		}
	}
}
