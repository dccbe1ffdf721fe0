/*
 * Defines end-game conditions. Polled conditions answer Check directly, while event-driven ones
 * register for one event type with the dispatcher and latch isMet once an event passes the typed
 * Check. Events count only after Subscribe, and Unsubscribe removes the receiver.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace BelnoTor
{
	public abstract class EndGameCondition : ScriptableObject
	{
		public Stat stat;
		public EndgameType type;

		public abstract bool Check();
		public abstract string GetTitle();
		public abstract string GetDescription();
	}

	public abstract class EndGameEventCondition : EndGameCondition
	{
		public bool isMet { get; protected set; }

		[UsedImplicitly]
		protected EndGameEventCondition()
		{

		}

		public abstract void Subscribe();
		public abstract void Unsubscribe();
	}

	public abstract class EndGameEventCondition<T> : EndGameEventCondition
	{
		/// <summary>
		/// Event conditions are never satisfied by polling; callers read isMet instead.
		/// </summary>
		public override bool Check()
		{
			return false;
		}

		//Now, the actual end conditions start!
		protected abstract bool Check(T e);

		public sealed override void Subscribe()
		{
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<T>(this, OnEvent);
		}

		public sealed override void Unsubscribe()
		{
			ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<T>(this);
		}

		/// <summary>
		/// Once isMet is true, later events are not checked and the flag never resets.
		/// </summary>
		private void OnEvent(T e)
		{
			if(!isMet && Check(e))
			{
				isMet = true;
			}
		}
	}
}
