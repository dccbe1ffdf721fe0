/*
 * Measures game time in engine frames, counting frames until the date changes, to check the speed
 * controls and pause, month and season progress, and tree spreading over days.
 */
using System.Linq;
using BelnoTor.Host;
using SVGImporter;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class TimeTests
	{
		private static GameScene ReadyGame()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static int FramesForADay()
		{
			// Counts frames until today's date changes. The count is capped at 10000, so a clock
			// that never moves returns 10000 instead of hanging.
			TimeManager time = ManagerBehaviour<TimeManager>.instance;
			GameDate start = time.today;
			int frames = 0;
			while (time.today == start && frames < 10000)
			{
				EngineLoop.RunFrame();
				frames++;
			}

			return frames;
		}

		[Fact]
		public void TheSpeedButtonsChangeHowFastDaysPassAndPauseStopsTime()
		{
			GameScene scene = ReadyGame();
			// The first count starts partway through a day and is thrown away. The second starts
			// right at a day change, so it measures a whole day.
			FramesForADay();
			int normal = FramesForADay();

			EconomyTests.Click(scene.speedControlsUi, "Speed2");
			int fast = FramesForADay();
			// Speed 2 must make a day take a quarter of the frames, give or take 4. For example,
			// normal = 120 accepts fast values of 29, 30 or 31, since fast * 4 must fall within
			// 116 to 124.
			Assert.InRange(fast * 4, normal - 4, normal + 4);
			SVGImage[] buttons = scene.speedControlsUi.GetComponentsInChildren<SVGImage>(true);
			// At speed 2 every speed button image takes the active color; when paused they all go
			// back to the normal color.
			Assert.All(buttons, button => Assert.Equal(scene.speedControlsUi.activeColor, button.color));

			EconomyTests.Click(scene.speedControlsUi, "Pause");
			GameDate paused = ManagerBehaviour<TimeManager>.instance.today;
			// Three normal days' worth of frames pass while paused, and the date must not change.
			EngineLoop.RunFrames(normal * 3);
			Assert.Equal(paused, ManagerBehaviour<TimeManager>.instance.today);
			Assert.True(scene.speedControlsUi.pauseButton.enabled);
			Assert.All(buttons, button => Assert.Equal(scene.speedControlsUi.normalColor, button.color));
		}

		[Fact]
		public void MonthsPassAndTheSeasonsFollowThem()
		{
			GameScene scene = ReadyGame();
			SeasonManager seasons = ManagerBehaviour<SeasonManager>.instance;
			SeasonDefinition first = seasons.activeSeason;
			Assert.NotNull(first);

			scene.RunDays(GameDate.DAYS_PER_MONTH * 3);

			int month = ManagerBehaviour<TimeManager>.instance.month;
			// Starting from month 1, three months' worth of days ends in month 4. The season has
			// changed, and the new season's start and end months contain that month.
			Assert.Equal(4, month);
			Assert.NotEqual(first, seasons.activeSeason);
			Assert.InRange(month, seasons.activeSeason.startMonth, seasons.activeSeason.endMonth);
		}

		private static int Trees()
		{
			// Counts the ResourceNode objects whose product is named "Wood", which stand for the
			// trees.
			return Object.FindObjectsOfType<ResourceNode>().Count(node => node.resourceProduct.name == "Wood");
		}

		[Fact]
		public void TreesSpreadAsDaysPass()
		{
			GameScene scene = ReadyGame();
			// The world must have tree spawners for spreading to be possible, so a missing spawner
			// fails here rather than in the count below.
			Assert.NotEmpty(Object.FindObjectsOfType<TreeSpawner>());
			int trees = Trees();

			scene.RunDays(10);

			Assert.True(Trees() > trees);
		}
	}
}
