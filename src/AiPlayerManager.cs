/*
 * Spawns and drives the AI players of a world. OnWorldBecameReady is the entry point. For a new
 * game it loads names, spawns up to aiPlayerCount players and creates the runner; for both new and
 * loaded games it then initializes each player and the runner and subscribes to day starts and
 * actor deregistration. Starting regions are handed out only once the local player's headquarters
 * exists, either through onHqBuilt or by a direct call when it is already built. After that,
 * Update ticks every player each frame through the runner, OnDayStart lets the scheduling strategy
 * pick one player to take a turn, and removing the last player disables the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;

namespace BelnoTor
{
	[SavegameManagerObject]
	public class AiPlayerManager : ManagerBehaviour<AiPlayerManager>, IWorldReadyListener
	{
		/// <summary>
		/// Filled by InitializePlayerNames and not saved. Only read while spawning players for a
		/// new game.
		/// </summary>
		private List<string> _aiPlayerNames = new List<string>();
		private List<string> _aiPlayerNameSuffixes = new List<string>();
		[SavegameSerialized] private List<AiPlayer> _aiPlayers = new List<AiPlayer>();
		[SavegameSerialized] private AiPlayerRunner _runner;
		/// <summary>
		/// Shuffled regions that have a settlement and an available resource. The local player's
		/// headquarters region is removed, and entry i becomes the start of AI player i.
		/// </summary>
		[SavegameSerialized] private List<Region> _validAiRegions = new List<Region>();
		/// <summary>
		/// Stays false until OnWorldBecameReady finishes, which keeps Update from using the runner
		/// before it is ready.
		/// </summary>
		private bool _isInitialized;

		public AiPlayerNameList defaultNameList;
		public AiSchedulingStrategy schedulingStrategy;

		public int aiPlayerCount
		{
			get
			{
				// One region is left for the local player. With 5 regions and aiCount 6 this gives
				// 4; with a single region it gives 0, which disables the manager.
				return Mathf.Min(RegionManager.instance.regionCount - 1, GameParametersManager.instance.world.aiCount);
			}
		}
		
		public ReadOnlyList<AiPlayer> aiPlayers
		{
			get { return new ReadOnlyList<AiPlayer>(_aiPlayers); }
		}

		public void RemovePlayer(AiPlayer player)
		{
			_aiPlayers.Remove(player);
			_runner.Remove(player);
			player.GetComponent<ActorPlacementFinder>()?.Stop();
			// With no players left there is nothing to schedule, so the daily hook is dropped and
			// Update stops running.
			if (_aiPlayers.Count == 0)
			{
				TimeManager.instance.onDayStart -= OnDayStart;
				enabled = false;
			}
		}

		private void SpawnPlayers(int playerCount)
		{
			var players = GameData.instance.GetAssets<AiPlayer>();
			var personalities = GameData.instance.GetAssets<AiPlayerPersonality>();
			var colors = GameData.instance.GetAssetsRO(typeof(PlayerColors)).Cast<PlayerColors>().First().colors.ToList();
			// The local player's color is taken out before shuffling, so no AI gets that color.
			colors.RemoveAt(GameOptions.playerColorIndex);
			colors.Shuffle();

			if (players.Count > 0 && personalities.Count > 0)
			{
				GetValidAiRegions(_validAiRegions);

				// In a tutorial the tutorial decides the count and limits the regions. Otherwise
				// one valid region is held back: 6 valid regions and a request for 7 give 5
				// players.
				if (TutorialManager.instance.isTutorialActive)
				{
					_validAiRegions.RemoveAll(r => !TutorialManager.instance.IsValidAiPlayerRegion(r));
					playerCount = TutorialManager.instance.tutorial.aiPlayerCount;
				}
				else
				{
					playerCount = Mathf.Min(playerCount, _validAiRegions.Count - 1);
				}

				for (int i = 0; i < playerCount; i++)
				{
					var prefab = players.RandomItem();
					var personality = personalities.RandomItem();
					// Colors repeat once there are more players than colors.
					var color = colors[i % colors.Count];
					var aiPlayer = AiPlayer.Create(prefab, personality, GetRandomName(), new Vector3S(color.r, color.g, color.b));
					_aiPlayers.Add(aiPlayer);
					aiPlayer.OnWorldBecameReady(false);
				}
			}
			else
			{
				if (players.Count == 0)
					Debug.LogError($"No {typeof(AiPlayer)} prefabs found in the GDB!");
				if (personalities.Count == 0)
					Debug.LogError($"No {typeof(AiPlayerPersonality)} assets found in the GDB!");
			}

			// The asset lists are returned to their pools in both branches.
			ListPool<AiPlayerPersonality>.Return(personalities);
			ListPool<AiPlayer>.Return(players);
		}

		private void GetValidAiRegions(List<Region> validRegions)
		{
			foreach (Region region in RegionManager.instance.regions)
			{
				if (region.settlement != null && region.IsAnyResourceAvailable())
				{
					validRegions.Add(region);
				}
			}

			// The shuffle randomizes starting regions, because OnLocalPayerHqBuilt assigns them by
			// index.
			validRegions.Shuffle();
		}

		private void OnActorDeregistered(IActor obj)
		{
			var player = obj as AiPlayer;
			if (player == null)
			{
				return;
			}

			RemovePlayer(player);
		}

		#region Player names

		private void InitializePlayerNames()
		{
			AiPlayerNameList nameList = GameParametersManager.instance.world.aiNames;
			// Falls back to defaultNameList when the world parameters carry no list.
			if (!nameList)
			{
				nameList = defaultNameList;
			}

			nameList.LoadNames(_aiPlayerNames, _aiPlayerNameSuffixes);
		}

		private string GetRandomName()
		{
			// Draws from the world's deterministicRandom rather than UnityEngine.Random. Each name
			// takes two draws, first the name and then the suffix.
			System.Random random = World.instance.deterministicRandom;
			string name = _aiPlayerNames[random.Next(_aiPlayerNames.Count)];
			string suffix = _aiPlayerNameSuffixes[random.Next(_aiPlayerNameSuffixes.Count)];
			return name + " " + suffix;
		}

		#endregion

		private void OnLocalPayerHqBuilt(Headquarters hq)
		{
			// Unsubscribing first ensures starting regions are assigned only once.
			Player.localPlayer.onHqBuilt -= OnLocalPayerHqBuilt;

			// Remove the region the player built on.
			for (int i = _validAiRegions.Count - 1; i >= 0; i--)
			{
				// Only the first match found from the end is removed. GetValidAiRegions adds each
				// region once.
				if (_validAiRegions[i] == hq.building.region)
				{
					_validAiRegions.RemoveAt(i);
					break;
				}
			}

			// Set all valid regions for all AI.
			for (int i = 0; i < aiPlayers.count; i++)
			{
				// If valid regions run out, the remaining AI players get no starting region.
				if (i >= _validAiRegions.Count)
				{
					break;
				}

				var ai = aiPlayers[i];
				Region r = _validAiRegions[i];
				ai.SetStartingRegion(r);
			}
		}

		private void OnDayStart(GameDate gd)
		{
			_runner.DailyTick();
		}

		private void Update()
		{
			// Because of OnWorldBecameReady return until we are initialized.
			if (!_isInitialized)
			{
				return;
			}

			_runner.Update();
		}

		protected override void OnDestroy()
		{
			// During teardown the other managers may already be gone, so each one is checked
			// before unsubscribing.
			if (TimeManager.instance != null)
			{
				TimeManager.instance.onDayStart -= OnDayStart;
			}

			if (ActorManager.instance != null)
			{
				ActorManager.instance.actorDeregistered -= OnActorDeregistered;
			}

			base.OnDestroy();
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			// With no AI possible, nothing is spawned or subscribed and _isInitialized stays
			// false.
			if (aiPlayerCount <= 0)
			{
				enabled = false;
				return;
			}

			if (!isLoadedFromSavegame)
			{
				InitializePlayerNames();
				SpawnPlayers(aiPlayerCount);
				_runner = new AiPlayerRunner();
			}

			foreach (AiPlayer player in _aiPlayers)
			{
				// Each player's brain is set up before the runner builds its scheduling state.
				player.Initialize(isLoadedFromSavegame);
			}

			AiSchedulingStrategy schedulingStrategyOverride;
			// An active tutorial can replace the configured scheduling strategy.
			if (!TutorialManager.instance.TryGetAiSchedulingStrategyOverride(out schedulingStrategyOverride))
			{
				schedulingStrategyOverride = schedulingStrategy;
			}

			_runner.Initialize(aiPlayers, schedulingStrategyOverride, isLoadedFromSavegame);

			if (!Player.localPlayer.hqBuilt)
			{
				Player.localPlayer.onHqBuilt += OnLocalPayerHqBuilt;
			}

			_isInitialized = true;

			// When playing the tutorial then already the hq of the local player is built at this point in time,
			// so init the AI players regions; can't rely on being registered to events as it may have already happened
			if (!isLoadedFromSavegame && Player.localPlayer.hqBuilt)
			{
				// On a loaded game starting regions are not assigned again, even if the
				// headquarters exists.
				OnLocalPayerHqBuilt(Player.localPlayer.hq.GetComponent<Headquarters>());
			}

			// These subscriptions come last, after the runner exists, so DailyTick and
			// RemovePlayer never run before it does.
			TimeManager.instance.onDayStart += OnDayStart;
			ActorManager.instance.actorDeregistered += OnActorDeregistered;
		}
	}
}
