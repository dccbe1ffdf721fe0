using System.Collections.Generic;
using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class BuildingTests
	{
		private static void PressKey(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.RunFrame();
			Input.SetKey(key, false);
			EngineLoop.RunFrame();
		}

		private static Building PlaceHarvester(Region region)
		{
			RunCommand("Gatherers");
			Entry("Harvester").Invoke();
			int tile = FreeTile(2, r => r == region);
			ClickAt(tile);
			return ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
		}

		private static GameScene NewGame()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		internal static double Balance(IActor actor) => ManagerBehaviour<MoneyManager>.instance.GetBalance(actor.money);

		internal static ConstructionBarViewModel Bar => Object.FindObjectOfType<ConstructionBarViewModel>();

		/// <summary>The entry of the open menu that builds the building of the given name.</summary>
		internal static BuildingConstructionBarMenuEntryViewModel Entry(string buildingName)
		{
			return Bar.menu.groups.SelectMany(g => g.entries).OfType<BuildingConstructionBarMenuEntryViewModel>().First(e => e.building.buildingName == buildingName);
		}

		/// <summary>A tile whose square of the given size around it is free land of one region that passes the test.</summary>
		internal static int FreeTile(int size, System.Func<Region, bool> regionTest = null)
		{
			WorldBlock block = ManagerBehaviour<World>.instance.block;
			for (int y = 4; y < World.Size - 4; y++)
			{
				for (int x = 4; x < World.Size - 4; x++)
				{
					int tile = Tile.GetIndex(x, y);
					Region region = RegionManager.instance.GetRegionByTile(tile);
					bool free = true;
					for (int dy = -size; dy <= size && free; dy++)
					{
						for (int dx = -size; dx <= size && free; dx++)
						{
							int t = Tile.GetIndex(x + dx, y + dy);
							free = !block.IsBlocked(t, BlockReason.CantBuild) && RegionManager.instance.GetRegionByTile(t) == region;
						}
					}

					if (free && (regionTest == null || regionTest(region)))
					{
						return tile;
					}
				}
			}

			return -1;
		}

		/// <summary>Points at the tile, as the camera sees it, and runs a frame.</summary>
		internal static void PointAt(int tile)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(Tile.GetPosition(tile)));
			EngineLoop.RunFrame();
		}

		/// <summary>Clicks the left button over the tile and runs frames until the click has done its work.</summary>
		internal static void ClickAt(int tile, int frames = 120)
		{
			PointAt(tile);
			Input.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			Input.SetMouseButton(0, false);
			for (int i = 0; i < frames; i++)
			{
				EngineLoop.RunFrame();
			}
		}

		/// <summary>Runs the command of the construction bar as its button does.</summary>
		internal static void RunCommand(string commandName)
		{
			Bar.commands.First(c => c.command.commandName == commandName).Execute();
		}

		internal static string Tooltip => SimpleTooltip.instance.text;

		/// <summary>Drags the pointer with the left button held from one tile to another.</summary>
		private static void Drag(int from, int to)
		{
			PointAt(from);
			Input.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			PointAt(to);
			Input.SetMouseButton(0, false);
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();
		}

		private static void ClickButton(Component parent, string name)
		{
			parent.transform.Find(name).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			EngineLoop.RunFrame();
		}

		internal static Building PlaceHeadquarters()
		{
			int tile = FreeTile(2);
			Entry("Headquarters").Invoke();
			ClickAt(tile);
			return Player.localPlayer.hq;
		}

		[Fact]
		public void TheConstructionBarEntryPlacesABuildingForItsCost()
		{
			NewGame();
			double before = Balance(Player.localPlayer);

			// A new game opens the administrative menu for the headquarters.
			Assert.True(Bar.menu.isOpen);
			Building hq = PlaceHeadquarters();

			Assert.NotNull(hq);
			Assert.Same(Player.localPlayer, hq.buildingOwner);
			Assert.Contains(hq, Player.localPlayer.buildings);
			Assert.Equal(before - 20000, Balance(Player.localPlayer));
			Assert.False(BuildBuildingMode.instance.enabled);
		}
	
		[Fact]
		public void ABlockedTileAMissingPermitOrTooLittleMoneyRefusesWithItsReasonAndTakesNothing()
		{
			NewGame();
			Building hq = PlaceHeadquarters();
			RunCommand("Gatherers");
			Entry("Harvester").Invoke();
			double before = Balance(Player.localPlayer);

			ClickAt(hq.tile);
			Assert.Contains("THE GROUND IS BLOCKED", Tooltip);

			ClickAt(FreeTile(2, r => r != hq.region));
			Assert.Contains("YOU NEED THE FULL PERMIT OF THIS REGION", Tooltip);
			Assert.Equal(before, Balance(Player.localPlayer));

			ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.money, State.instance.money, before - 100, ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory);
			ClickAt(FreeTile(2, r => r == hq.region));
			Assert.Contains("YOU CANNOT AFFORD THIS", Tooltip);

			Assert.Equal(100, Balance(Player.localPlayer));
			Assert.Equal(1, Player.localPlayer.buildings.count);
			Assert.True(BuildBuildingMode.instance.enabled);
		}
	
		[Fact]
		public void UndoWhilePausedRemovesTheLastPlacedBuildingAndRefundsItUntilTheGameRuns()
		{
			GameScene scene = NewGame();
			Building hq = PlaceHeadquarters();
			scene.speedControlsUi.SetLevel(-1);
			EngineLoop.RunFrame();
			double before = Balance(Player.localPlayer);
			Building first = PlaceHarvester(hq.region);
			double afterFirst = Balance(Player.localPlayer);
			Building second = PlaceHarvester(hq.region);
			Assert.True(first && second && first != second);

			PressKey(KeyCode.Backspace);
			Assert.False(second);
			Assert.True(first);
			Assert.Equal(afterFirst, Balance(Player.localPlayer));

			RunCommand("Undo");
			Assert.False(first);
			Assert.Equal(before, Balance(Player.localPlayer));

			PlaceHarvester(hq.region);
			Assert.True(ManagerBehaviour<BuildModeUndo>.instance.canUndo);
			scene.speedControlsUi.SetLevel(0);
			EngineLoop.RunFrame();
			Assert.False(ManagerBehaviour<BuildModeUndo>.instance.canUndo);
			Assert.False(Bar.commands.First(c => c.command.commandName == "Undo").isEnabled);
		}
	
		[Fact]
		public void DemolishingADraggedRectangleAsksFirstAndRefundsTheSumOnce()
		{
			NewGame();
			Building hq = PlaceHeadquarters();
			Building first = PlaceHarvester(hq.region);
			Building second = PlaceHarvester(hq.region);
			double before = Balance(Player.localPlayer);
			Vector2Int[] tiles = new[] { hq, first, second }.Select(b => Tile.GetCoordinatesVector(b.tile)).ToArray();

			PressKey(KeyCode.X);
			Assert.True(DemolishBuildMode.instance.enabled);
			ConfirmationPopup popup = DemolishBuildMode.instance.popup;
			Drag(Tile.GetIndex(tiles.Min(t => t.x) - 1, tiles.Min(t => t.y) - 1), Tile.GetIndex(tiles.Max(t => t.x) + 2, tiles.Max(t => t.y) + 2));
			Assert.True(popup.visible);
			Assert.Equal(7500, popup.refundAmount);
			Assert.True(first);

			ClickButton(popup, "Confirm");
			Assert.False(first);
			Assert.False(second);
			Assert.True(hq);
			Assert.Equal(before + 7500, Balance(Player.localPlayer));
		}
	}
}
