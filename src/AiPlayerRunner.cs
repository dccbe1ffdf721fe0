/*
 * Keeps its own copy of the AI player list and the scheduling state. Update ticks every player,
 * DailyTick asks the strategy to pick at most one player to take a turn, and removing a player
 * rebuilds the scheduling state.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace BelnoTor
{
	[SavegameSpecialSerialized]
	public class AiPlayerRunner
	{
		public static bool debugAI = false;
		
		[SavegameSerialized] private List<AiPlayer> _players = new List<AiPlayer>();
		[SavegameSerialized] private AiSchedulingStrategyState _schedulingState;

		public ReadOnlyList<AiPlayer> players
		{
			get { return new ReadOnlyList<AiPlayer>(_players); }
		}

		public AiSchedulingStrategy schedulingStrategy { get; private set; }

		public void Initialize(ReadOnlyList<AiPlayer> players, AiSchedulingStrategy schedulingStrategy,
		                       bool isLoadedFromSavegame)
		{
			// The list is copied, so later changes to the manager's list do not affect it. On a
			// load the saved scheduling state is kept.
			_players = new List<AiPlayer>(players);
			this.schedulingStrategy = schedulingStrategy;

			if (!isLoadedFromSavegame)
			{
				InitializeState();
			}
		}

		private void InitializeState()
		{
			_schedulingState = schedulingStrategy.CreateEmptyState();
			_schedulingState.Initialize(players, schedulingStrategy);
		}

		public void DailyTick()
		{
			AiPlayer aiPlayer;
			if (schedulingStrategy.TryGetActingPlayer(players, _schedulingState, out aiPlayer))
			{
				aiPlayer.TakeTurn();
			}
		}

		public void Update()
		{
			foreach (AiPlayer player in _players)
			{
				player.Tick();
			}
		}

		public void Remove(AiPlayer player)
		{
			// Only an actual removal resets the scheduling state, and any progress in it is lost.
			if (_players.Remove(player))
			{
				InitializeState();
			}
		}
	}
}
