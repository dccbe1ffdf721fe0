/*
 * Plays the construction features as a player would. Helpers set keys, pointer and buttons through
 * Input and then step EngineLoop.RunFrame, so the game sees each press on one frame and its
 * release on the next. Each test starts a fresh map with NewGame and usually places the
 * headquarters. It then drives placing, permits and money, undo while paused, demolishing a
 * rectangle, terraforming, tree planting, the eyedropper and the bar's menus, comparing balances
 * before and after through the money manager. FreeTile picks sites by scanning the map, and the
 * internal helpers are shared with BlueprintTests.
 */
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
		/// <summary>
		/// The key is down for one frame and up for the next, so it is seen as pressed once and is
		/// not still held when the following step runs.
		/// </summary>
		internal static void PressKey(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.RunFrame();
			Input.SetKey(key, false);
			EngineLoop.RunFrame();
		}

		/// <summary>
		/// Example: a 5 by 5 free square in the region, next to trees; the result is whatever
		/// BuildingManager holds at the clicked tile.
		/// </summary>
		internal static Building PlaceHarvester(Region region)
		{
			RunCommand("Gatherers");
			Entry("Harvester").Invoke();
			int tile = FreeTile(2, r => r == region, ProductionTests.ByTrees);
			ClickAt(tile);
			return ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
		}

		internal static GameScene NewGame(int seed = 7)
		{
			// Uses seed 7 by default and no AI players; if the world never becomes ready, the
			// failure text is the generator's message, or null when there is no result.
			GameScene scene = GameSceneFixture.NewGame(seed, 64, aiCount: 0);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		internal static double Balance(IActor actor) => ManagerBehaviour<MoneyManager>.instance.GetBalance(actor.money);

		internal static ConstructionBarViewModel Bar => Object.FindObjectOfType<ConstructionBarViewModel>();

		/// <summary>The entry of the open menu that builds the building of the given name.</summary>
		internal static BuildingConstructionBarMenuEntryViewModel Entry(string buildingName)
		{
			// Scans every group of the currently open menu; First throws when no building entry
			// has that name, so the right menu must be open.
			return Bar.menu.groups.SelectMany(g => g.entries).OfType<BuildingConstructionBarMenuEntryViewModel>().First(e => e.building.buildingName == buildingName);
		}

		/// <summary>A tile whose square of the given size around it is free land of one region that passes the test.</summary>
		internal static int FreeTile(int size, System.Func<Region, bool> regionTest = null, System.Func<int, bool> tileTest = null, BlockReason reason = BlockReason.CantBuild)
		{
			WorldBlock block = ManagerBehaviour<World>.instance.block;
			// Rows and columns 4 to Size − 5 are scanned, which keeps the square's offsets on the
			// map for sizes up to 4; the first tile found wins, and −1 means none.
			for (int y = 4; y < World.Size - 4; y++)
			{
				for (int x = 4; x < World.Size - 4; x++)
				{
					int tile = Tile.GetIndex(x, y);
					Region region = RegionManager.instance.GetRegionByTile(tile);
					bool free = true;
					// A size of 2 checks 5 by 5 tiles; the loops stop at the first tile that is
					// blocked or lies in another region than the centre.
					for (int dy = -size; dy <= size && free; dy++)
					{
						for (int dx = -size; dx <= size && free; dx++)
						{
							int t = Tile.GetIndex(x + dx, y + dy);
							free = !block.IsBlocked(t, reason) && RegionManager.instance.GetRegionByTile(t) == region;
						}
					}

					// The tests run only on a free square, and the scan returns at the first tile
					// they accept. A tileTest that fills a list as it goes therefore leaves it
					// holding the returned tile's data, which the terraforming tests need.
					if (free && (regionTest == null || regionTest(region)) && (tileTest == null || tileTest(tile)))
					{
						return tile;
					}
				}
			}

			return -1;
		}

		/// <summary>Points at the place on the ground, as the camera sees it, and runs a frame.</summary>
		private static void PointAt(Vector3 position)
		{
			// The world position goes through the main camera to screen coordinates, and the frame
			// lets the modes read the new pointer.
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(position));
			EngineLoop.RunFrame();
		}

		internal static void PointAt(int tile) => PointAt(Tile.GetPosition(tile));

		/// <summary>Near the tile's own corner, the edge of the same index.</summary>
		private static Vector3 NearEdge(int x, int y) => new Vector3(x - 0.4f, 0, y - 0.4f);

		/// <summary>Clicks the left button over the tile and runs frames until the click has done its work.</summary>
		internal static void ClickAt(int tile, int frames = 120)
		{
			// Pointing runs a frame and the press is held for one frame. After the release the
			// given number of frames runs: 120 by default for work that spans frames, fewer where
			// a test clicks quickly (the eyedropper uses 1).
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
			// First throws when the bar lacks the command, as it lacks Undo before the
			// headquarters stands.
			Bar.commands.First(c => c.command.commandName == commandName).Execute();
		}

		internal static string Tooltip => SimpleTooltip.instance.text;

		private static void Drag(int from, int to) => Drag(Tile.GetPosition(from), Tile.GetPosition(to));

		/// <summary>Drags the pointer with the left button held from one place to another.</summary>
		private static void Drag(Vector3 from, Vector3 to)
		{
			// Two frames with the button down at the start let the press register there before the
			// pointer jumps, and two frames after the release let the drag finish.
			PointAt(from);
			Input.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();
			PointAt(to);
			Input.SetMouseButton(0, false);
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();
		}

		/// <summary>Starts the demolish mode by its hotkey and drags over the buildings.</summary>
		private static ConfirmationPopup DragDemolishOver(out int roads, params Building[] buildings)
		{
			// The bounds run from one tile before the lowest building coordinates to two past the
			// highest: buildings at x 10 and 14 give columns 9 to 16.
			Vector2Int[] tiles = buildings.Select(b => Tile.GetCoordinatesVector(b.tile)).ToArray();
			Vector2Int min = new Vector2Int(tiles.Min(t => t.x) - 1, tiles.Min(t => t.y) - 1), max = new Vector2Int(tiles.Max(t => t.x) + 2, tiles.Max(t => t.y) + 2);
			// The player's road tiles in the rectangle, the buildings' entrances among them.
			roads = Enumerable.Range(min.x, max.x - min.x + 1).SelectMany(x => Enumerable.Range(min.y, max.y - min.y + 1).Select(y => Tile.GetIndex(x, y)))
				.Count(t => NetworksTests.Roads.At(t) && NetworksTests.Roads.GetOwner(t) == Player.localPlayer);
			// The road count is taken before demolishing and feeds the callers' expected refund of
			// 40 per road tile.
			PressKey(KeyCode.X);
			Assert.True(DemolishBuildMode.instance.enabled);
			Drag(Tile.GetIndex(min.x, min.y), Tile.GetIndex(max.x, max.y));
			// This is the mode's own popup object, so a caller may keep it across a later drag, as
			// the undo-stack test does.
			return DemolishBuildMode.instance.popup;
		}

		/// <summary>The map's demolishable resource nodes (its trees).</summary>
		private static ResourceNode[] Trees => World.ResourceNodes.resourceNodes.Where(node => node is ResourceNodeDemolishable).ToArray();

		internal static void ClickButton(Component parent, string name)
		{
			// The Button's onClick is invoked directly, without pointer input, and then a frame
			// runs.
			parent.transform.Find(name).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			EngineLoop.RunFrame();
		}

		internal static Building PlaceHeadquarters()
		{
			// Needs the menu that a new game opens for the headquarters, or Entry finds nothing.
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
			// Expenses are summed from this date to the current one, so they cover exactly this
			// placement.
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;

			// A new game opens the administrative menu for the headquarters.
			Assert.True(Bar.menu.isOpen);
			int tile = FreeTile(2);
			Entry("Headquarters").Invoke();
			PointAt(tile);
			Vector3 preview = BuildBuildingMode.instance.currentVisual.transform.position;
			// Before the click, the preview already sits on the pointed tile: its x and z,
			// rounded, are the tile's coordinates.
			Assert.Equal(Tile.GetCoordinatesVector(tile), new Vector2Int(Mathf.RoundToInt(preview.x), Mathf.RoundToInt(preview.z)));
			ClickAt(tile);
			Building hq = Player.localPlayer.hq;

			Assert.NotNull(hq);
			Assert.Same(Player.localPlayer, hq.buildingOwner);
			Assert.Contains(hq, Player.localPlayer.buildings);
			Assert.Equal(before - 20000, Balance(Player.localPlayer));
			Assert.False(BuildBuildingMode.instance.enabled);
			// Billed as a one-time construction cost, its cost shown through the currency formatter.
			MoneyManager money = ManagerBehaviour<MoneyManager>.instance;
			Assert.Equal(20000, Player.localPlayer.money.GetExpenses(today, ManagerBehaviour<TimeManager>.instance.today, money.buildingConstructionCategory));
			Assert.Equal(0, Player.localPlayer.money.GetExpenses(today, ManagerBehaviour<TimeManager>.instance.today, money.upkeepCategory));
			Assert.Equal(MoneyOverviewCategory.Type.ONE_TIME, GameData.instance.GetAssets<MoneyOverviewCategory>().Single(c => c.billCategories.Contains(money.buildingConstructionCategory)).type);
			// Every bill of the game is in a group of the overview.
			Assert.All(GameData.instance.GetAssets<MoneyBillCategory>(), bill => Assert.Contains(GameData.instance.GetAssets<MoneyOverviewCategory>(), g => g.billCategories.Contains(bill)));
			TMPro.TMP_Text popup = ManagerBehaviour<TextPopupManager>.instance.GetComponentInChildren<TMPro.TMP_Text>();
			// The popup shows the cost as currency, in red.
			Assert.Equal(("$20,000", Color.red), (popup.text, popup.color));
		}
	
		[Fact]
		public void ABlockedTileAMissingPermitOrTooLittleMoneyRefusesWithItsReasonAndTakesNothing()
		{
			NewGame();
			Building hq = PlaceHeadquarters();
			RunCommand("Gatherers");
			Entry("Harvester").Invoke();
			double before = Balance(Player.localPlayer);

			// The headquarters' own tile is blocked for a harvester.
			ClickAt(hq.tile);
			Assert.Contains("THE GROUND IS BLOCKED", Tooltip);

			// A free site outside the headquarters' region needs a permit the player lacks.
			ClickAt(FreeTile(2, r => r != hq.region));
			Assert.Contains("YOU NEED THE FULL PERMIT OF THIS REGION", Tooltip);
			Assert.Equal(before, Balance(Player.localPlayer));

			// Leaves the player 100: a balance of 80,000 sends 79,900 to the state.
			ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.money, State.instance.money, before - 100, ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory);
			ClickAt(FreeTile(2, r => r == hq.region));
			Assert.Contains("YOU CANNOT AFFORD THIS", Tooltip);

			Assert.Equal(100, Balance(Player.localPlayer));
			// After three refusals only the headquarters stands and the mode is still on.
			Assert.Equal(1, Player.localPlayer.buildings.count);
			Assert.True(BuildBuildingMode.instance.enabled);
		}
	
		[Fact]
		public void UndoWhilePausedRemovesTheLastPlacedBuildingAndRefundsItUntilTheGameRuns()
		{
			GameScene scene = NewGame();
			Building hq = PlaceHeadquarters();
			// Level −1 pauses the game, and the frame applies it.
			scene.speedControlsUi.SetLevel(-1);
			EngineLoop.RunFrame();
			double before = Balance(Player.localPlayer);
			Building first = PlaceHarvester(hq.region);
			double afterFirst = Balance(Player.localPlayer);
			Building second = PlaceHarvester(hq.region);
			Assert.True(first && second && first != second);

			// Backspace undoes only the newer harvester and returns its cost.
			PressKey(KeyCode.Backspace);
			// A destroyed building tests false through UnityEngine.Object's bool conversion.
			Assert.False(second);
			Assert.True(first);
			Assert.Equal(afterFirst, Balance(Player.localPlayer));

			// The bar's Undo command undoes the next placement back, returning the balance to what
			// it was before both.
			RunCommand("Undo");
			Assert.False(first);
			Assert.Equal(before, Balance(Player.localPlayer));

			PlaceHarvester(hq.region);
			Assert.True(ManagerBehaviour<BuildModeUndo>.instance.canUndo);
			// Running the game at level 0 clears the undo stack and disables the Undo command.
			scene.speedControlsUi.SetLevel(0);
			EngineLoop.RunFrame();
			Assert.False(ManagerBehaviour<BuildModeUndo>.instance.canUndo);
			Assert.False(Bar.commands.First(c => c.command.commandName == "Undo").isEnabled);
		}
	
		[Fact]
		public void DemolishingADraggedRectangleAsksFirstAndRefundsTheSumOnce()
		{
			GameScene scene = NewGame();
			Building hq = PlaceHeadquarters();
			Building first = PlaceHarvester(hq.region);
			Building second = PlaceHarvester(hq.region);
			// A depot within 5 tiles (squared distance 25) of the second harvester.
			Building depot = ManagerBehaviour<BuildingManager>.instance.GetBuilding(ProductionTests.Place("Logistics", "Depot", hq.region, t => Tile.DistanceSq(t, second.tile) <= 25));
			// Three tiles in its row, second.tile + 2 to second.tile + 4.
			List<int> road = Enumerable.Range(2, 3).Select(i => second.tile + i).ToList();
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			NetworksTests.Drag(road[0], road[2]);
			// A stocked harvester: its storage row's send button is read once more as it goes.
			ProductionTests.Research("Wood");
			// The research and four days give the first harvester stock, so demolishing reads its
			// storage row as it goes.
			scene.RunDays(4);
			Assert.False(ProductionTests.Panel<ProductStorageUIView>(first).isEmpty);
			ResourceNode[] trees = Trees;
			double before = Balance(Player.localPlayer);

			// The headquarters lies in the rectangle too; the popup asks before anything is
			// removed.
			ConfirmationPopup popup = DragDemolishOver(out int roads, hq, first, second, depot);
			Assert.True(popup.visible);
			Assert.True(first);

			ClickButton(popup, "Confirm");
			Assert.False(first);
			Assert.False(second);
			Assert.False(depot);
			Assert.DoesNotContain(scene.log, line => line.StartsWith("Exception"));
			// The headquarters survives the drag even though it lay inside the rectangle.
			Assert.True(hq);
			Assert.All(road, tile => Assert.False(NetworksTests.Roads.At(tile)));
			int felled = trees.Count(tree => !tree);
			// Some trees fell but not all; felled counts the trees destroyed since they were
			// listed.
			Assert.InRange(felled, 1, trees.Length - 1);
			// Example: 5 road tiles and 2 felled trees give 10,500 + 200 − 200 = 10,500.
			Assert.Equal(10500 + roads * 40 - felled * 100, popup.refundAmount);
			Assert.Equal(before + popup.refundAmount, Balance(Player.localPlayer));
		}
	
		[Fact]
		public void FlatteningADraggedRectangleLevelsItToTheStartCornerAndChargesItsCost()
		{
			NewGame();
			WorldHeight heights = World.Height;
			var rect = new List<int>();
			// Fills rect with the edges of the 3 by 3 tiles around t and accepts t only where
			// those edges are not all at one height; rect keeps the returned tile's edges.
			int tile = FreeTile(2, null, t =>
			{
				rect.Clear();
				TileEdge.GetAllEdgesRect(t - 1 - World.Size, t + 1 + World.Size, rect);
				return rect.Any(edge => heights.GetEdgeHeight(edge) != heights.GetEdgeHeight(rect[0]));
			}, BlockReason.CantTerraform);
			Assert.NotEqual(-1, tile);
			Tile.GetCoordinates(tile, out int x, out int y);
			Region region = RegionManager.instance.GetRegionByTile(tile);
			Entry("Headquarters").Invoke();
			// The headquarters goes into the site's region, more than 5 units from it, so the site
			// itself stays unbuilt.
			ClickAt(FreeTile(2, r => r == region, t => Vector3.Distance(Tile.GetPosition(t), Tile.GetPosition(tile)) > 5));
			Assert.Same(region, Player.localPlayer.hq.region);
			// rect[0] is the edge at the drag's start corner, whose height the flatten should
			// spread.
			byte start = heights.GetEdgeHeight(rect[0]);
			double before = Balance(Player.localPlayer);

			PressKey(KeyCode.F);
			Assert.True(TerraformingEditMode.instance.enabled);
			// The drag runs from near the lower corner of (x − 1, y − 1) to near that of (x + 1, y
			// + 1).
			Drag(NearEdge(x - 1, y - 1), NearEdge(x + 1, y + 1));
			ConfirmationPopup popup = TerraformingEditMode.instance.confirmationPopup;
			Assert.True(popup.visible, SimpleTooltip.instance.text);
			ClickButton(popup, "Confirm");

			Assert.All(rect, edge => Assert.Equal(start, heights.GetEdgeHeight(edge)));
			// Here refundAmount holds what the flatten charges.
			Assert.Equal(before - popup.refundAmount, Balance(Player.localPlayer));
		}
	
		[Fact]
		public void RaisingOrLoweringMovesADraggedRectangleByThePointersHeightAndChargesIt()
		{
			NewGame();
			WorldHeight heights = World.Height;
			var rect = new List<int>();
			var around = new List<int>();
			// A rectangle without steep steps inside, beside one outside.
			System.Func<List<int>, bool> steep = edges => rect.Any(a => edges.Any(b => Tile.AxisDistance(a, b) == 1 && System.Math.Abs(heights.GetEdgeHeight(a) - heights.GetEdgeHeight(b)) > 1));
			int tile = FreeTile(3, null, t =>
			{
				rect.Clear();
				around.Clear();
				TileEdge.GetAllEdgesRect(t - 1 - World.Size, t + 1 + World.Size, rect);
				TileEdge.GetAllEdgesRect(t - 2 - 2 * World.Size, t + 2 + 2 * World.Size, around);
				// Accepts t where the 3 by 3 rect has no steep step but the 5 by 5 area around it
				// has one touching rect.
				return !steep(rect) && steep(around);
			}, BlockReason.CantTerraform);
			Tile.GetCoordinates(tile, out int x, out int y);
			Region region = RegionManager.instance.GetRegionByTile(tile);
			Entry("Headquarters").Invoke();
			ClickAt(FreeTile(2, r => r == region, t => Vector3.Distance(Tile.GetPosition(t), Tile.GetPosition(tile)) > 7));
			Dictionary<int, byte> start = rect.ToDictionary(edge => edge, edge => heights.GetEdgeHeight(edge));

			// Raises by 40 pixels and then lowers by 40, so the second pass ends back at the start
			// heights.
			foreach (float pixels in new[] { 40f, -40f })
			{
				double before = Balance(Player.localPlayer);
				// Alpha5 opens the Terraforming menu, whose entries the hotkey test lists.
				PressKey(KeyCode.Alpha5);
				Bar.menu.groups.Single().entries.First(e => e.name == "Raise or lower").Invoke();
				Drag(NearEdge(x - 1, y - 1), NearEdge(x + 1, y + 1));
				// Before the pointer moves nothing changes, though a steep step is beside the rectangle.
				Assert.EndsWith(" x 0 - $0", Tooltip);
				// Up (or down) the screen from where the drag ended, then a click to apply.
				Input.SetMousePosition(Input.mousePosition + new Vector3(0f, pixels, 0f));
				EngineLoop.RunFrame();
				Input.SetMouseButton(0, true);
				EngineLoop.RunFrame();
				Input.SetMouseButton(0, false);
				ConfirmationPopup popup = TerraformingEditMode.instance.confirmationPopup;
				Assert.True(popup.visible, SimpleTooltip.instance.text);
				ClickButton(popup, "Confirm");

				// 40 pixels are 2.8 levels of height through the camera, which the mode truncates to 2.
				Assert.All(rect, edge => Assert.Equal(pixels > 0 ? start[edge] + 2 : start[edge], heights.GetEdgeHeight(edge)));
				Assert.True(popup.refundAmount > 0);
				Assert.Equal(before - popup.refundAmount, Balance(Player.localPlayer));
			}
		}

		[Fact]
		public void TheTreeHotkeyPlantsTreesOnTheFreeTilesUnderTheBrushItsKeysSizeForOnePaymentAndAHarvesterStandsByThem()
		{
			NewGame();
			Building hq = PlaceHeadquarters();
			// Room for the brush and for a harvester clicked four tiles east (the mode turns it over the tiles below and left of the click), none of the map's trees in its range.
			int tile = FreeTile(3, r => r == hq.region, t => !ProductionTests.ByTrees(t + 3)) - 1;
			var brush = new List<int>();
			// The brush is the 5 by 5 square of tiles within two of the centre, 25 tiles.
			Tile.GetAllTilesRect(tile - 2 - 2 * World.Size, tile + 2 + 2 * World.Size, brush);
			double before = Balance(Player.localPlayer);

			PressKey(KeyCode.T);
			Assert.True(BuildResourceNodeBuildMode.instance.enabled);
			// The Equals key sets the brush size the planting uses.
			PressKey(KeyCode.Equals);
			// Only two frames run after the click.
			ClickAt(tile, 2);

			// A planted tile holds a live resource node; anywhere from 1 to 25 may be planted.
			int planted = brush.Count(t => World.ResourceNodes.resourceNodes[t]);
			Assert.InRange(planted, 1, brush.Count);
			Assert.IsType<ResourceNodeConstructable>(World.ResourceNodes.resourceNodes[tile + 2]);
			// Each planted tree costs 100, paid once: 12 trees cost 1,200.
			Assert.Equal(before - planted * 100, Balance(Player.localPlayer));

			RunCommand("Gatherers");
			Entry("Harvester").Invoke();
			ClickAt(tile + 4);
			Assert.NotNull(ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile + 4));
		}
	
		[Fact]
		public void TheEyedropperCopiesABuildingsSettingsOntoAnotherAndBuildsItsPrefabAgain()
		{
			NewGame();
			Building hq = PlaceHeadquarters();
			Building first = PlaceHarvester(hq.region);
			Building second = PlaceHarvester(hq.region);
			// Only the first harvester is switched off, so the second shows whether the setting
			// travels.
			first.SetStateFlag(BuildingStateFlags.UserEnabled, false);

			PressKey(KeyCode.I);
			Assert.True(BuildEyedropperMode.instance.enabled);
			// With Control held, the first click copies the first harvester's settings and the
			// second click applies them to the second harvester.
			Input.SetKey(KeyCode.LeftControl, true);
			ClickAt(first.tile, 1);
			ClickAt(second.tile, 1);
			Input.SetKey(KeyCode.LeftControl, false);
			Assert.False(second.IsStateFlagSet(BuildingStateFlags.UserEnabled));
			// The name is not copied.
			Assert.Equal("HARVESTER 2", second.buildingName);

			// A plain click picks the building and switches to placing its prefab.
			ClickAt(first.tile, 1);
			Assert.True(BuildBuildingMode.instance.enabled);
			Assert.Same(first.prefab, BuildBuildingMode.instance.currentPrefab);
			int tile = FreeTile(2, r => r == hq.region, ProductionTests.ByTrees);
			ClickAt(tile);
			Building copy = ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);
			Assert.Same(first.prefab, copy.prefab);
			// The new building carries the copied disabled setting too.
			Assert.False(copy.IsStateFlagSet(BuildingStateFlags.UserEnabled));
		}
	
		[Fact]
		public void TheConstructionBarSetsUpWhenTheWorldIsReadyAndItsHotkeysOpenAndCloseTheMenus()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 0);
			// Before the world is ready the bar has no commands.
			Assert.Empty(Bar.commands);
			Assert.True(scene.RunUntilWorldReady());
			Assert.Equal(new[] { "Headquarters", "Gatherers", "Factories", "Logistics", "Networks", "Terraforming", "Demolish", "Eyedropper" }, Bar.commands.Select(c => c.command.commandName));
			Assert.Equal("Administrative", Bar.menu.groups.Single().name);
			// Gatherers stays off until a headquarters stands.
			Assert.False(Bar.commands[1].isEnabled);
			Bar.ScrollRight();
			Assert.NotEqual("Headquarters", Bar.commands[0].command.commandName);
			// Once scrolled right, the last command is the one with the highest uiOrder, and no
			// further scroll is possible.
			Assert.Equal(GameData.instance.GetAssets<ConstructionBarCommand>().Max(c => c.uiOrder), Bar.commands.Last().command.uiOrder);
			Assert.False(Bar.canScrollRight);
			Bar.ScrollLeft();
			Assert.Equal("Headquarters", Bar.commands[0].command.commandName);

			PlaceHeadquarters();
			Assert.False(Bar.menu.isOpen);
			Assert.DoesNotContain("Headquarters", Bar.commands.Select(c => c.command.commandName));
			Assert.Contains("Undo", Bar.commands.Select(c => c.command.commandName));

			// Once the Headquarters command is gone, Alpha2 opens Factories, and pressing it again
			// closes the menu.
			PressKey(KeyCode.Alpha2);
			Assert.Equal("Factories", Bar.menu.groups.Single().name);
			Assert.Equal("Factory", Entry("Factory").name);
			PressKey(KeyCode.Alpha2);
			Assert.False(Bar.menu.isOpen);

			PressKey(KeyCode.Alpha5);
			Assert.Equal(new[] { "Flatten", "Raise or lower", "Plant trees" }, Bar.menu.groups.Single().entries.Select(e => e.name));
			// Pressing another hotkey switches menus directly.
			PressKey(KeyCode.Alpha4);
			Assert.Equal("Networks", Bar.menu.groups.Single().name);
			// A right click closes the open menu.
			Input.SetMouseButton(1, true);
			EngineLoop.RunFrame();
			Input.SetMouseButton(1, false);
			EngineLoop.RunFrame();
			Assert.False(Bar.menu.isOpen);
		}

		[Fact]
		public void TheMenuPagesThroughItsGroupsWithinBounds()
		{
			// Five groups, three of them shown at once.
			var menu = new ConstructionBarMenuViewModel(3, 2, 130f);
			for (int i = 0; i < 5; i++)
			{
				menu.AddGroup("Group " + i);
			}

			Assert.Equal(new[] { "Group 0", "Group 1", "Group 2" }, menu.groups.Select(g => g.name));
			Assert.False(menu.canScrollLeft);
			// One scroll moves the first shown group from 0 to 2, the last start that still fills
			// three places; the next scroll cannot go further.
			menu.ScrollRight();
			Assert.Equal(new[] { "Group 2", "Group 3", "Group 4" }, menu.groups.Select(g => g.name));
			menu.ScrollRight();
			Assert.Equal("Group 2", menu.groups[0].name);
			Assert.False(menu.canScrollRight);
			menu.ScrollLeft();
			Assert.Equal("Group 0", menu.groups[0].name);
			menu.Close();
			Assert.Empty(menu.groups);
		}
	
		[Fact]
		public void ABuildingStillOnTheUndoStackRefundsInFullBesideTheOthersShareAndACancelKeepsAll()
		{
			GameScene scene = NewGame();
			Building hq = PlaceHeadquarters();
			Building older = PlaceHarvester(hq.region);
			scene.speedControlsUi.SetLevel(-1);
			EngineLoop.RunFrame();
			// Placed while paused, the newer harvester is on the undo stack; the older one was
			// placed before the pause.
			Building newer = PlaceHarvester(hq.region);
			ResourceNode[] trees = Trees;
			double before = Balance(Player.localPlayer);

			ConfirmationPopup popup = DragDemolishOver(out int roads, older, newer);
			// Cancel removes nothing and costs nothing.
			ClickButton(popup, "Cancel");
			Assert.True(older && newer);
			Assert.Equal(before, Balance(Player.localPlayer));

			// The popup kept from the first drag is the one shown again.
			DragDemolishOver(out roads, older, newer);
			ClickButton(popup, "Confirm");
			Assert.False(older || newer);
			// The newer harvester comes back at 5,000 and the older at 3,750, three quarters of
			// that, plus 40 per road tile and minus 100 per felled tree.
			Assert.Equal(5000 + 3750 + roads * 40 - 100 * trees.Count(tree => !tree), popup.refundAmount);
			Assert.Equal(before + popup.refundAmount, Balance(Player.localPlayer));
			// Demolishing clears the undo stack.
			Assert.False(ManagerBehaviour<BuildModeUndo>.instance.canUndo);
		}
	}
}
