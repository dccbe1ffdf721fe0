using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Picks which AI player takes its turn on a day: the players take turns in order, one a day.
	/// </summary>
	public class AiSchedulingStrategy : ScriptableObject
	{
		public AiSchedulingStrategyState CreateEmptyState()
		{
			return new AiSchedulingStrategyState();
		}

		public bool TryGetActingPlayer(ReadOnlyList<AiPlayer> players, AiSchedulingStrategyState state, out AiPlayer player)
		{
			if (players.count == 0)
			{
				player = null;
				return false;
			}

			player = players[state.nextPlayerIndex % players.count];
			state.nextPlayerIndex = (state.nextPlayerIndex + 1) % players.count;
			return true;
		}
	}
}
