using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The game calendar: once the world is ready, a day passes every secondsPerDay of scaled game
	/// time, so the game speed and pausing follow Time.timeScale.
	/// </summary>
	[SavegameManagerObject]
	public class TimeManager : ManagerBehaviour<TimeManager>, IWorldReadyListener
	{
		public event Action<GameDate> onDayStart;
		public event Action<GameDate> onDayEnd;
		public event Action<GameDate> onMonthStart;
		public event Action<GameDate> onMonthEnd;

		public float secondsPerDay = 2f;

		[SavegameSerialized]
		private GameDate _today = GameDate.MIN_DATE;

		[SavegameSerialized]
		private GameDate _startDate = GameDate.MIN_DATE;

		[SavegameSerialized]
		private float _dayProgress;

		private bool _running;

		public GameDate today => _today;
		public GameDate startDate => _startDate;
		public int year => _today.Year;
		public int month => _today.Month;

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			if (!isLoadedFromSavegame)
			{
				_startDate = _today;
			}

			_running = true;
		}

		private void Update()
		{
			if (!_running)
			{
				return;
			}

			_dayProgress += Time.deltaTime;
			while (_dayProgress >= secondsPerDay)
			{
				_dayProgress -= secondsPerDay;
				NextDay();
			}
		}

		/// <summary>
		/// Ends today and starts tomorrow; the month events frame a change of month.
		/// </summary>
		private void NextDay()
		{
			GameDate tomorrow = _today.AddDays(1);
			onDayEnd?.Invoke(_today);
			if (tomorrow.Month != _today.Month)
			{
				onMonthEnd?.Invoke(_today);
			}

			_today = tomorrow;
			if (_today.Day == 1)
			{
				onMonthStart?.Invoke(_today);
			}

			onDayStart?.Invoke(_today);
		}
	}
}
