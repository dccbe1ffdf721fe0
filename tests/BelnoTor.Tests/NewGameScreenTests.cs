/*
 * Drives the new game screen of the main menu the way a player would and checks what the started
 * game, the menu and the stored preferences end up holding. Each test starts the engine anew,
 * either opening the screen through the game modes view and clicking its controls with NewGameUi,
 * or starting a whole game through NewGameUi.StartNewGame. Frames are run with EngineLoop after
 * choices, since the screen refreshes its dropdowns, score and views on a frame rather than at
 * once. The static menu and View helpers always look up the current main menu, so they follow each
 * new start.
 */
using System.IO;
using System.Linq;
using BelnoTor.Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class NewGameScreenTests
	{
		/// <summary>
		/// Mods folder under the system temp path handed to every engine start here; it is created
		/// first so each start is given a folder that exists.
		/// </summary>
		private static readonly string NoMods = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-no-mods");

		/// <summary>
		/// Read from the cache on every access, so it is the main menu of the latest start or
		/// return, not one kept from an earlier test.
		/// </summary>
		private static MainMenu menu => CachedManagerBehaviour<MainMenu>.instance;

		private static GameObject View(MainMenu.ViewId id)
		{
			// First throws when no view has that id, so a missing view fails the test with an
			// exception rather than a null.
			return menu.views.First(view => view.id == id).root;
		}

		/// <summary>The host's start up to the main menu, then its new game button.</summary>
		private static GameObject OpenScreen()
		{
			Directory.CreateDirectory(NoMods);
			GameSceneFixture.StartEngine(NoMods);
			// The button is clicked through its onClick, and one frame has to run before the menu
			// has switched to the new game view that is returned.
			View(MainMenu.ViewId.GAME_MODES).transform.Find("NewGame").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			EngineLoop.RunFrame();
			return View(MainMenu.ViewId.NEW_GAME);
		}

		private static void Choose(GameObject screen, string label, string value)
		{
			string error = null;
			// NewGameUi.Choose fills the error when it cannot pick the value, and it becomes the
			// assertion message.
			Assert.True(NewGameUi.Choose(screen, label, value, ref error), error);
		}

		private static TMP_Dropdown Dropdown(GameObject screen, string label)
		{
			// Inactive children are searched as well, because options on a page not shown still
			// hold their dropdowns; the label must match exactly.
			return screen.GetComponentsInChildren<EnumOptionUI>(true).First(ui => ui.label.text == label).selectionControl;
		}

		[Fact]
		public void TheHostsStartChoosesTheOptionsOnTheNewGameScreenAndTheGameStartsWithExactlyThose()
		{
			Directory.CreateDirectory(NoMods);
			GameSceneFixture.StartEngine(NoMods);
			// Seed 7, size 48, one rival (Assert.Single below) and the Hard preset, with the
			// assistant on.
			GameScene scene = NewGameUi.StartNewGame(7, 48, 1, "Hard", out string error, assistant: true);

			Assert.Null(error);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			Assert.Equal(48, ManagerBehaviour<World>.instance.size);
			Assert.Single(ManagerBehaviour<AiPlayerManager>.instance.aiPlayers);
			DifficultyParameters difficulty = ManagerBehaviour<GameParametersManager>.instance.difficulty;
			// Hard is expected to give resource index 2, event difficulty 2, prices 0.75 and a
			// score modifier of 1.6, compared to three decimals.
			Assert.Equal(2, difficulty.resourceDifficultyIndex);
			Assert.Equal(2, difficulty.eventDifficulty);
			Assert.Equal(0.75f, difficulty.prices);
			Assert.Equal(1.6f, difficulty.scoreModifier, 3);
			// The assistant runs the module's assistant campaign.
			Assert.Same(Resources.Load<CampaignConfig>("Campaigns/Assistant"), ManagerBehaviour<GameParametersManager>.instance.world.campaign);
			Assert.True(ManagerBehaviour<Campaign.CampaignController>.instance.headquartersMustBePlacedInRegionWithResource);
			// The -1 default makes a missing key fail; size 48 is stored as index 0 and Hard as
			// preset 2.
			Assert.Equal(0, PlayerPrefs.GetInt("NewGame.mapSize", -1));
			Assert.Equal(2, PlayerPrefs.GetInt("NewGame.preset", -1));
			Assert.False(View(MainMenu.ViewId.NEW_GAME).activeSelf);
			Assert.False(menu.isActive);
		}

		[Fact]
		public void TheHeightmapSelectionListsTheFilesAChosenOneGeneratesTheWorldAndABadOneStopsTheStartWithADialog()
		{
			string broken = System.IO.Path.Combine(Application.streamingAssetsPath, "Heightmaps", "Broken.png");
			// The broken image goes into the streaming assets heightmap folder that the screen
			// lists, and the finally block deletes it so later tests never see it.
			File.WriteAllText(broken, "not an image");
			try
			{
				GameObject screen = OpenScreen();
				Choose(screen, "Map size", "64");
				NewGameUi.Enter(screen, "Seed", "7");
				// GetComponentInChildren below skips inactive objects, so the heightmap selection
				// is only found once this toggle has shown it.
				screen.GetComponentInChildren<ActionOptionUI>(true).toggle.isOn = true;
				HeightmapSelectionViewModel selection = screen.GetComponentInChildren<HeightmapSelectionViewModel>();
				Assert.Null(selection.heightmaps[0]);
				// Entry 0 is the null entry for no heightmap; the names after it are sorted
				// because their order is not relied on.
				Assert.Equal(new[] { "Broken", "Hills" }, selection.heightmaps.Skip(1).OrderBy(name => name));

				// Walks back until Broken is selected; the assertion above guarantees it is in the
				// list, so the loop ends.
				while (selection.heightmap != "Broken")
				{
					EconomyTests.Click(selection, "Previous");
				}

				NewGameUi.Press(screen, "Play");
				EngineLoop.RunFrame();
				Assert.True(menu.dialog.gameObject.activeSelf);
				Assert.Equal(screen.GetComponent<DifficultyScreenViewModel>().localizations.ui.invalidHeightmap, menu.dialog.bodyText.text);
				// The bad image stops the start at the dialog, and no World exists.
				Assert.False(ManagerBehaviour<World>.instance);

				// In the sorted list Broken is followed by Hills, so one Next selects it.
				EconomyTests.Click(selection, "Next");
				Assert.Equal("Hills", selection.heightmap);
				NewGameUi.Press(screen, "Play");
				EngineLoop.RunFrame();
				Assert.True(SceneLoading.gameScene.RunUntilWorldReady());
				// Cloned so the next generation, which fills the same heights again, cannot change
				// the copy; the Hills file and the WorldGeneration/Heightmap resource must give
				// the same land at seed 7 and size 64.
				byte[] heights = (byte[]) World.Height.heights.Clone();
				Assert.True(GameSceneFixture.NewGame(7, 64, "WorldGeneration/Heightmap").RunUntilWorldReady());
				Assert.Equal(World.Height.heights, heights);
			}
			finally
			{
				File.Delete(broken);
			}
		}

		[Fact]
		public void AWorldThatCannotBeGeneratedBringsThePlayerBackToTheMainMenuWithTheReason()
		{
			Directory.CreateDirectory(NoMods);
			GameSceneFixture.StartEngine(NoMods);
			// Seed 9 at size 48 with no rivals is expected to fail generation.
			GameScene scene = NewGameUi.StartNewGame(9, 48, 0, "Normal", out string error);

			Assert.False(scene.RunUntilWorldReady());
			// The reason is read before the frame that returns to the menu, because after that
			// frame World no longer exists.
			string reason = ManagerBehaviour<World>.instance.generationResult.message;
			EngineLoop.RunFrame();
			Assert.Equal("MainMenu", SceneLoading.activeScene);
			Assert.True(menu.isActive);
			Assert.True(View(MainMenu.ViewId.GAME_MODES).activeSelf);
			Assert.True(menu.dialog.gameObject.activeSelf);
			// The dialog takes its title from the general localizations and its body from the
			// generation message.
			Assert.Equal(Resources.Load<GeneralLocalizations>("Localization/General").ui.couldNotStartGame, menu.dialog.titleText.text);
			Assert.Equal(reason, menu.dialog.bodyText.text);
		}

		[Fact]
		public void APresetFillsTheDifficultyOptionsAndTheMenuMovesBetweenItsScreensAndComesBackAfterAGame()
		{
			GameObject screen = OpenScreen();
			Assert.True(screen.activeSelf);
			Assert.False(View(MainMenu.ViewId.GAME_MODES).activeSelf);
			// Next moves to the difficulty page; a frame runs after each preset so its dropdowns
			// take the preset's values: Easy sets Resources and Prices to 0, Hard sets Resources
			// to 2.
			NewGameUi.Press(screen, "Next");
			Choose(screen, "Preset", "Easy");
			EngineLoop.RunFrame();
			Assert.Equal(0, Dropdown(screen, "Resources").value);
			Assert.Equal(0, Dropdown(screen, "Prices").value);
			Choose(screen, "Preset", "Hard");
			EngineLoop.RunFrame();
			Assert.Equal(2, Dropdown(screen, "Resources").value);
			NewGameUi.Press(screen, "Back");
			Assert.True(View(MainMenu.ViewId.GAME_MODES).activeSelf);
			Assert.False(screen.activeSelf);

			// A game started after going Back still works, and returning without a save takes one
			// frame to reach the MainMenu scene with the game modes view shown.
			Assert.NotNull(NewGameUi.StartNewGame(7, 64, 0, "Normal", out string error));
			Assert.False(View(MainMenu.ViewId.GAME_MODES).activeSelf);
			menu.ReturnToMainMenuImmediately(null);
			EngineLoop.RunFrame();
			Assert.Equal("MainMenu", SceneLoading.activeScene);
			Assert.False(ManagerBehaviour<World>.instance);
			Assert.True(View(MainMenu.ViewId.GAME_MODES).activeSelf);
			Assert.True(menu.isActive);
		}

		[Fact]
		public void TheScoreAddsTheChosenModifiersDownToItsFloorAndOnlyRememberedOptionsKeepTheirValueOnTheNextStart()
		{
			GameObject screen = OpenScreen();
			WorldOptionsUI options = screen.GetComponent<WorldOptionsUI>();
			Choose(screen, "Map size", "96");
			Choose(screen, "Rivers", "3");
			NewGameUi.Press(screen, "Next");
			Choose(screen, "Preset", "Normal");
			EngineLoop.RunFrame();
			// Worked: Normal with infinite resources, high prices and mild events gives 0.2, shown
			// as 20% after two frames, and the preset dropdown then reads 3.
			Choose(screen, "Infinite resources", "Yes");
			Choose(screen, "Prices", "High");
			Choose(screen, "Events", "Mild");
			EngineLoop.RunFrames(2);
			Assert.Equal(0.2f, options.ComputeScoreModifier(), 3);
			Assert.Equal("20%", options.scoreModifierFormatted);
			Assert.Equal(3, Dropdown(screen, "Preset").value);
			Choose(screen, "Resources", "Many");
			Choose(screen, "Upkeep", "Low");
			// Many resources and low upkeep take the sum below the floor, so the result is exactly
			// minScore.
			Assert.Equal(options.minScore, options.ComputeScoreModifier());
			Choose(screen, "Preset", "Hard");
			EngineLoop.RunFrame();

			// A fresh start reopens the screen: map size 96 comes back as index 2, rivers reads 1
			// rather than the chosen 3, and Hard returns as preset 2 with its 1.6 modifier shown
			// as 160%.
			screen = OpenScreen();
			Assert.Equal(2, Dropdown(screen, "Map size").value);
			Assert.Equal(1, Dropdown(screen, "Rivers").value);
			NewGameUi.Press(screen, "Next");
			EngineLoop.RunFrames(2);
			Assert.Equal(2, Dropdown(screen, "Preset").value);
			Assert.Equal("160%", screen.GetComponent<WorldOptionsUI>().scoreModifierFormatted);
		}
	}
}
