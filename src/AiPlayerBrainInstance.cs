using System;

namespace BelnoTor
{
	/// <summary>
	/// One AI player's brain with its saved state; a turn asked for by the runner is taken on the
	/// following ticks until it is finished.
	/// </summary>
	[SavegameSpecialSerialized]
	public class AiPlayerBrainInstance : IDisposable
	{
		[SavegameSerialized] private AiPlayerBrainState _state;
		[SavegameSerialized] private bool _turnPending;
		private AiPlayer _player;
		private AiPlayerBrain _brain;

		public AiPlayerBrainState state => _state;

		public void Initialize(AiPlayer player, AiPlayerBrain brain, bool isLoadedFromSavegame)
		{
			_player = player;
			_brain = brain;

			if (!isLoadedFromSavegame || _state == null)
			{
				_state = brain.CreateState();
			}

			brain.Initialize(player, _state);
		}

		public void TakeTurn()
		{
			_turnPending = true;
		}

		public AiPlayerTurnResult Tick()
		{
			if (!_turnPending)
			{
				return AiPlayerTurnResult.IDLE;
			}

			AiPlayerTurnResult result = _brain.Tick(_player);
			_turnPending = result == AiPlayerTurnResult.RUNNING;
			return result;
		}

		public void Dispose()
		{
			_turnPending = false;
			_brain = null;
			_player = null;
		}
	}
}
