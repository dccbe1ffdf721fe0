using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class SavegameTests
	{
		private static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.RunFrame();
			Input.SetKey(key, false);
			EngineLoop.RunFrame();
		}

		/// <summary>Runs frames until the file is written, at most a few seconds' worth.</summary>
		private static void RunUntilWritten(string path)
		{
			for (int frame = 0; frame < 600 && !File.Exists(path); frame++)
			{
				EngineLoop.RunFrame();
			}

			Assert.True(File.Exists(path), string.Join("\n", SceneLoading.gameScene.log.Where(l => !l.StartsWith("Log"))));
		}

		private static string Quicksave()
		{
			string path = SavegameStorage.GetSavegamePath("Quicksave");
			File.Delete(path);
			Press(KeyCode.F5);
			RunUntilWritten(path);
			return path;
		}

		private static GameScene ReadyGame()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64);
			Assert.True(scene.RunUntilWorldReady());
			scene.RunDays(3);
			MoneyManager money = ManagerBehaviour<MoneyManager>.instance;
			money.EasyMoneySend(Player.localPlayer.money, State.instance.money, 1234, money.buildingConstructionCategory);
			return scene;
		}

		/// <summary>What a player sees of the game: the summary, then each actor, region and settlement.</summary>
		private static string Snapshot(GameScene scene)
		{
			var lines = new List<string> { scene.Summary() };
			PermitManager permits = ManagerBehaviour<PermitManager>.instance;
			foreach (IActor actor in ManagerBehaviour<ActorManager>.instance.actors)
			{
				lines.Add($"Actor {actor.id} {actor.GetType().Name} {actor.actorName} {actor.color} buildings {actor.buildings.count}");
			}

			foreach (Region region in RegionManager.instance.regions)
			{
				lines.Add($"Region {region.regionName} {region.center} {region.tiles.Count()} {region.settlement?.settlementName} {permits.GetPermitOwner(region)?.actorName}");
			}

			foreach (SettlementBase settlement in ManagerBehaviour<SettlementManager>.instance.settlements)
			{
				lines.Add($"Settlement {settlement.id} {settlement.settlementName} {settlement.population} {settlement.tier?.name} {settlement.region.regionName}");
			}

			foreach (AiPlayer ai in ManagerBehaviour<AiPlayerManager>.instance.aiPlayers)
			{
				lines.Add($"Ai {ai.actorName} {ai.personality?.name} regions {string.Join(",", ai.ownedRegions.Select(r => r.regionName))}");
			}

			return string.Join("\n", lines);
		}

		[Fact]
		public void ASavedGameLoadsBackAsItWasAndRunsOn()
		{
			GameScene scene = ReadyGame();
			string path = Quicksave();
			string before = Snapshot(scene);

			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			Assert.True(loaded.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			Assert.Equal(before, Snapshot(loaded));
			Assert.True(ManagerBehaviour<World>.instance.isLoadedFromSavegame);
			Assert.DoesNotContain(loaded.log, line => line.StartsWith("Error") || line.StartsWith("Exception") || line.StartsWith("Warning"));

			GameDate date = ManagerBehaviour<TimeManager>.instance.today;
			loaded.RunDays(2);
			Assert.Equal(date.AddDays(2), ManagerBehaviour<TimeManager>.instance.today);
		}
	}
}
