using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>Scenarios and the end of the game from the host's scene, then the rules they rest on.</summary>
	[Collection("Engine")]
	public class ScenarioTests
	{
		private static GameScene ReadyGame(int aiCount = 1)
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, null, aiCount);
			Assert.True(scene.RunUntilWorldReady(), ManagerBehaviour<World>.instance.generationResult?.message);
			return scene;
		}

		private static void Click(Component parent, string button)
		{
			parent.transform.Find(button).GetComponent<Button>().onClick.Invoke();
			EngineLoop.RunFrame();
		}

		[Fact]
		public void ARivalBuyingEveryBundleEndsTheGameInFailureAndTheEndPanelShowsItsValues()
		{
			GameScene scene = ReadyGame();
			BuildingTests.PlaceHeadquarters();
			AiPlayer rival = ManagerBehaviour<AiPlayerManager>.instance.aiPlayers[0];
			CompanySharesAgent shares = Player.localPlayer.Get<CompanySharesAgent>();
			foreach (CompanyShareBundle bundle in shares.bundles.ToList())
			{
				shares.PurchaseBundle(rival, bundle);
			}

			EngineLoop.RunFrame();
			Assert.True(ManagerBehaviour<EndGameManager>.instance.gameEnded);
			EndGameUI panel = Object.FindObjectOfType<EndGameUI>();
			Assert.True(panel.isFailure);
			Assert.Equal("Taken over", panel.title);
			Assert.Equal(0, panel.years);
		}
	}
}
