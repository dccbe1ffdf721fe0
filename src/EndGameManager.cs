using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	/// <summary>
	/// Watches the end-game conditions, opens the end screen when one is met, and keeps the ended,
	/// cheat and failure flags in the savegame.
	/// </summary>
	[SavegameManagerObject]
	public class EndGameManager : ManagerBehaviour<EndGameManager>, IWorldReadyListener
	{
		[GameDataObjectProperty(typeof(Formula))]
		[PrefabProperty]
		[UsedImplicitly]
		[CanBeNull]
		public Formula scoreFormula;
		
        [UsedImplicitly]
        [FormerlySerializedAs("_updateInterval")]
        public float updateInterval = 1;

		[UsedImplicitly]
		[FormerlySerializedAs("_endGamePanelName")]
		public string endGamePanelName = "End Game";

		private readonly List<EndGameCondition> _conditions = new List<EndGameCondition>();
		private readonly List<EndGameCondition> _conditionInstances = new List<EndGameCondition>();
		private readonly List<EndGameEventCondition> _eventConditionInstances = new List<EndGameEventCondition>();

		private float _nextCheckTime;
		private bool _worldReady;
		[SavegameSerialized] private bool _gameEnded;
		[SavegameSerialized] public bool usedCheats;
		[SavegameSerialized] private bool _isFailure;

		public bool gameEnded => _gameEnded;

		/// <summary>
		/// Months are whole 30-day blocks from integer division, e.g. 95 days gives 3.
		/// </summary>
		public int GetFinalScore()
		{
			var args = new EndGameScoreFormulaArguments(
				GetFinalScoreTotalAssets(),
				ManagerBehaviour<GameParametersManager>.instance.difficulty.scoreModifier,
				ManagerBehaviour<TimeManager>.instance.today.CountDays() / 30
			);

			return Mathf.RoundToInt((float) scoreFormula.Evaluate(args));
		}

		/// <summary>
		/// Total assets are the local player's money balance plus the headquarters' asset total.
		/// </summary>
		public float GetFinalScoreTotalAssets()
		{
			float sum = 0;

			sum += (float)ManagerBehaviour<MoneyManager>.instance.GetBalance(Player.localPlayer.Get<IMoneyAgent>());
			sum += Player.localPlayer.hq ? Player.localPlayer.hq.GetComponent<Headquarters>().totalAssets : 0;

			return sum;
		}

		/// <summary>
		/// Event conditions subscribe only once the world is ready, so no event can latch them
		/// earlier.
		/// </summary>
		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			foreach (EndGameEventCondition condition in _eventConditionInstances)
			{
				condition.Subscribe();
			}

			_worldReady = true;
		}


		/// <summary>
		/// Each asset is cloned, so latched state and subscriptions never touch the shared asset.
		/// </summary>
		protected override void InitializeSingletonInstance()
		{
			base.InitializeSingletonInstance();
			GameData.instance.GetAssets(_conditions);

			foreach (EndGameCondition condition in _conditions)
			{
				EndGameCondition instance = Instantiate(condition);

				_conditionInstances.Add(instance);

				if (instance is EndGameEventCondition eventCondition)
				{
					_eventConditionInstances.Add(eventCondition);
				}
			}
		}

		/// <summary>
		/// Unsubscribe before destroying the clones so the dispatcher keeps no receiver for a
		/// destroyed object.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			foreach (EndGameEventCondition condition in _eventConditionInstances)
			{
				condition.Unsubscribe();
			}

			_conditionInstances.ForEach(DestroyImmediate);
			_conditionInstances.Clear();
			_eventConditionInstances.Clear();
		}

		private void Update()
		{
			if (!_worldReady)
			{
				return;
			}

			// Event conditions are checked every frame, and polled conditions only every
			// updateInterval seconds of unscaled time.
			CheckEventConditions();

			//We don't need to check *every* update tick, since Things don't that frequently.
			//Once per second should be more than enough
			if (Time.unscaledTime > _nextCheckTime)
			{
				CheckConditions();
				_nextCheckTime = Time.unscaledTime + updateInterval;
			}
		}

		private void CheckConditions()
		{
			// Only an unended game ends; success also needs endGame enabled in the world.
			foreach (EndGameCondition condition in _conditionInstances)
			{
				//idk what "game" games could be where the game never ends and don't have a cancel condition, but these would need special functions that aren't a gigantic mess
				if (!_gameEnded && (ManagerBehaviour<GameParametersManager>.instance.world.endGame || condition.type != EndgameType.SUCCESS)) //Before, CancelGame didn;t end games. 
				{
					if (condition.Check())
					{
						EndGame(condition);
						return;
					}
				}
			}
		}

		private void CheckEventConditions()
		{
			foreach (EndGameEventCondition condition in _eventConditionInstances)
			{
				//idk what "game" games could be where the game never ends and don't have a cancel condition, but these would need special functions that aren't a gigantic mess
				if (!_gameEnded && (ManagerBehaviour<GameParametersManager>.instance.world.endGame || condition.type != EndgameType.SUCCESS)) //Before, CancelGame didn;t end games. 
				{
					if (condition.isMet)
					{
						EndGame(condition);
						return;
					}
				}
			}
		}

		/// <summary>
		/// The game is marked ended after the UI opens, so gameEnded blocks later checks.
		/// </summary>
		private void EndGame(EndGameCondition condition)
		{
			OpenUi(condition);
			LogEndGame(condition);
			_gameEnded = true;
		}

		private void OpenUi(EndGameCondition condition)
		{
			EndGameUI panel = ManagerBehaviour<FullscreenPanelManager>.instance.GetPanelGameObject(endGamePanelName).GetComponent<EndGameUI>();
			panel.condition = condition;

			ManagerBehaviour<FullscreenPanelManager>.instance.OpenPanel(endGamePanelName);
		}

		private void LogEndGame(EndGameCondition condition)
		{
			if (condition.type == EndgameType.SUCCESS)
			{
				CachedManagerBehaviour<AnalyticsManager>.instance?.PlayerWon(ManagerBehaviour<TimeManager>.instance.today.Year - 1, GetFinalScore());
			}

			condition.stat?.SetValue(1, true, true);
		}
	}
}
