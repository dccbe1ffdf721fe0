using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>The campaign's and the achievements' jobs from the host's scene, then the objectives' rules.</summary>
	[Collection("Engine")]
	public class CampaignTests
	{
		private static GameScene ReadyGame(bool achievements = false, string campaign = null)
		{
			GameScene scene = GameSceneFixture.BuildScene();
			WorldParameters world = scene.CreateWorldParameters(7, 64, 2);
			world.enableAchievements = achievements;
			Assert.True(campaign == null || CampaignUi.StageCampaign(world, campaign));
			scene.StartNewGame(world, GameScene.LoadDifficulty("Normal"));
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static void Click(Component panel, string button)
		{
			panel.transform.Find(button).GetComponent<Button>().onClick.Invoke();
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TakingALoanLogsTheBorrowersProgressAndMeetsItOnlyWhenAchievementsAreEnabled(bool enabled)
		{
			GameScene scene = ReadyGame(enabled);
			Achievement borrower = ManagerBehaviour<AchievementManager>.instance.achievements.Single(a => a.achievementId == "borrower");
			LoansPanelUIViewModel panel = Object.FindObjectOfType<LoansPanelUIViewModel>();

			Click(panel, "Offer0");
			Click(panel, "LessAmount");
			Click(panel, "Confirm");
			Assert.Equal(enabled, scene.log.Contains("Log: Achievement progress: Borrower 240000/250000"));
			Assert.False(borrower.achieved);

			Click(panel, "Offer0");
			Click(panel, "Confirm");
			Assert.Equal(enabled, borrower.achieved);
		}

		[Fact]
		public void TheAssistantCampaignRunsItsProfitStepsInOrderAndEnds()
		{
			GameScene scene = ReadyGame(campaign: "Assistant");
			scene.RunDays(1);
			Assert.Contains("Log: Campaign step 1/2: Welcome to your company.", scene.log);
			Assert.DoesNotContain("Log: Campaign step 2/2: Grow your company.", scene.log);

			LoansPanelUIViewModel panel = Object.FindObjectOfType<LoansPanelUIViewModel>();
			Click(panel, "Offer0");
			Click(panel, "Confirm");
			scene.RunDays(1);

			Assert.Contains("Log: Campaign step 2/2: Grow your company.", scene.log);
			Assert.Contains("Log: Campaign 'Assistant' finished.", scene.log);
			Assert.Null(ManagerBehaviour<Campaign.CampaignController>.instance.currentStep);
		}

		[Fact]
		public void ACameraObjectiveCompletesOnlyForTheInputItAsksFor()
		{
			var statistics = new Campaign.CampaignStatistics();
			var keyboard = ScriptableObject.CreateInstance<Campaign.Objectives.CampaignObjectiveCameraManipulation>();
			keyboard.withKeyboard = true;
			statistics.cameraManipulationsDoneWithMouse.Add(keyboard.manipulationType);
			keyboard.CheckCompleted(statistics);
			Assert.False(keyboard.isCompleted);

			statistics.cameraManipulationsDoneWithKeyboard.Add(keyboard.manipulationType);
			keyboard.CheckCompleted(statistics);
			Assert.True(keyboard.isCompleted);
		}
	}
}
