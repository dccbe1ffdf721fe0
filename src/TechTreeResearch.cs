using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's research: the unlocks queued to be researched, paid for as they are queued, and
	/// completing research, which unlocks the unlock and the ones it requires. The first unlock of
	/// the queue is researched a day at a time and completes after its research days.
	/// </summary>
	public class TechTreeResearch
	{
		private readonly ITechTreeAgent _agent;

		private readonly IActor _actor;

		public List<TechTreeUnlock> queue { get; } = new List<TechTreeUnlock>();

		/// <summary>
		/// Days spent so far on the first unlock of the queue.
		/// </summary>
		public int progressDays { get; private set; }

		public TechTreeResearch(ITechTreeAgent agent, IActor actor)
		{
			this._agent = agent;
			this._actor = actor;
		}

		public bool IsEnqueuedForResearch(TechTreeUnlock unlock)
		{
			return this.queue.Contains(unlock);
		}

		/// <summary>
		/// Queues the unlock unless it is queued or unlocked already, or the actor can't pay its
		/// research cost; the cost goes to the state.
		/// </summary>
		public void ResearchUnlock(TechTreeUnlock unlock)
		{
			if (this.queue.Contains(unlock) || this._agent.IsUnlocked(unlock) || !this._actor.money.CanPay(unlock.researchCost))
			{
				return;
			}

			MoneyManager moneyManager = ManagerBehaviour<MoneyManager>.instance;
			moneyManager.EasyMoneySend(this._actor.money, State.instance.money, unlock.researchCost, ManagerBehaviour<TechTreeManager>.instance.researchCategory);
			this.queue.Add(unlock);
			if (this._actor == Player.localPlayer)
			{
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new LocalPlayerResearchStartEvent(unlock, false));
			}
		}

		/// <summary>
		/// A day of research on the first unlock of the queue.
		/// </summary>
		public void OnDayEnd(GameDate today)
		{
			if (this.queue.Count == 0 || ++this.progressDays < this.queue[0].researchDays)
			{
				return;
			}

			this.CompleteResearch(this.queue[0]);
		}

		public void CompleteResearch(TechTreeUnlock unlock)
		{
			if (this.queue.IndexOf(unlock) == 0)
			{
				this.progressDays = 0;
			}

			this.queue.Remove(unlock);
			this._agent.UnlockChain(unlock);
		}
	}
}
