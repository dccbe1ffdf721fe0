using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Holds the world events active for one actor.
	/// </summary>
	public interface IWorldEventAgent
	{
		IActor actor { get; }

		IReadOnlyList<WorldEventBase> activeEvents { get; }

		void ActivateEvent(WorldEventBase worldEvent);

		void EndAllWithCondition(Predicate<WorldEventBase> condition);
	}
}
