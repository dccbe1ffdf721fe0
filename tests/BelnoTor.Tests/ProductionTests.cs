using System.Linq;
using BelnoTor.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BelnoTor.Tests.BuildingTests;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class ProductionTests
	{
		private static ResourceNode Tree => Resources.Load<ResourceNode>("ResourceNodes/Tree");

		private static bool TreesWithin(int tile, int radius) => ResourceNode.All.Any(tile, radius, node => node.prefab == Tree && !node.reserved);

		/// <summary>A harvester's site: free trees within its radius.</summary>
		internal static bool ByTrees(int tile) => TreesWithin(tile, 4);

		private static Building At(int tile) => ManagerBehaviour<BuildingManager>.instance.GetBuilding(tile);

		private static ProductDefinition Product(string name) => Resources.Load<ProductDefinition>("Products/" + name);

		/// <summary>Picks the building from the command's menu and clicks it onto the first free tile of the region that passes the test.</summary>
		private static int Place(string command, string buildingName, Region region, System.Func<int, bool> tileTest)
		{
			RunCommand(command);
			Entry(buildingName).Invoke();
			int tile = FreeTile(2, r => r == region, tileTest);
			ClickAt(tile);
			return tile;
		}

		private static GameObject Part(string name) => GameObject.Find("ProductionUi").transform.Find(name).gameObject;

		/// <summary>Opens the building's panel, as clicking the building does.</summary>
		private static T Panel<T>(Building building) where T : BuildingPanelModuleViewModel
		{
			GameObject panel = Part("BuildingPanel");
			panel.GetComponent<BuildingPanelViewModel>().building = building;
			panel.SetActive(true);
			return panel.GetComponentInChildren<T>();
		}

		/// <summary>Clicks the technology's button in the research tab.</summary>
		private static void Research(string unlock)
		{
			GameObject panel = Part("ResearchPanel");
			panel.SetActive(true);
			panel.transform.Find(unlock).GetComponent<Button>().onClick.Invoke();
		}

		private sealed class Chain
		{
			public GameScene scene;
			public Building harvester, depot, factory;
		}

		/// <summary>Headquarters, a harvester by the trees, a depot beside it and a factory in the depot's reach.</summary>
		private static Chain PlaceChain()
		{
			var chain = new Chain { scene = NewGame() };
			Region region = PlaceHeadquarters().region;
			chain.harvester = At(Place("Gatherers", "Harvester", region, t => ByTrees(t)));
			int near = chain.harvester.tile;
			chain.depot = At(Place("Logistics", "Depot", region, t => Tile.DistanceSq(t, near) <= 25));
			chain.factory = At(Place("Factories", "Factory", region, t => Tile.DistanceSq(t, chain.depot.tile) <= 100));
			Assert.All(new[] { chain.harvester, chain.depot, chain.factory }, Assert.NotNull);
			return chain;
		}

		[Fact]
		public void AHarvesterByTreesGathersWoodUntilTheNodeIsGoneAndASiteWithoutTreesIsRefused()
		{
			GameScene scene = NewGame();
			Region region = PlaceHeadquarters().region;

			int bare = Place("Gatherers", "Harvester", region, t => !TreesWithin(t, 6));
			Assert.Null(At(bare));
			Assert.Contains("NO TREES WITHIN RANGE", Tooltip);

			int site = FreeTile(2, r => r == region, t => ByTrees(t));
			ClickAt(site);
			Building harvester = At(site);
			Assert.NotNull(harvester);
			scene.RunDays(2);
			Assert.Null(harvester.harvester.node);

			Research("Wood");
			scene.RunDays(2);
			ResourceNode node = harvester.harvester.node;
			Assert.Same(harvester.harvester, node.reserver);
			int amount = node.resourceAmount;
			scene.RunDays(2);
			Assert.True(node.resourceAmount < amount);
			Assert.True(harvester.storage.Count(Product("Wood")) > 0);

			// The player dumps the wood from the building panel so that the harvester goes on.
			ProductStorageUIView storage = Panel<ProductStorageUIView>(harvester);
			int nodeTile = Tile.GetIndex(node.transform.position);
			for (int days = 0; node && days < 100; days += 4)
			{
				storage.DumpAll();
				scene.RunDays(4);
			}

			Assert.False(node);
			Assert.Null(World.ResourceNodes.GetResource(nodeTile));
			Assert.NotSame(node, harvester.harvester.node);
		}

		[Fact]
		public void TheDepotFeedsTheFactoryWhichMakesPlanksOnlyOnceTheRecipeIsResearched()
		{
			Chain chain = PlaceChain();
			ProductDefinition wood = Product("Wood"), planks = Product("Planks");
			Recipe recipe = chain.factory.recipeUser.currentRecipe;
			TechTreeUnlock unlock = Resources.Load<TechTreeUnlock>("TechTree/Planks");

			Research("Wood");
			chain.scene.RunDays(5);
			Assert.Equal(2, chain.factory.storage.Count(wood));
			Assert.Equal(0, chain.factory.storage.Count(planks));
			Assert.False(Player.localPlayer.techTree.IsRecipeUnlocked(recipe));

			double before = Balance(Player.localPlayer);
			Research("Planks");
			Assert.Equal(before - unlock.researchCost, Balance(Player.localPlayer));
			Assert.True(Player.localPlayer.techTree.research.IsEnqueuedForResearch(unlock));
			chain.scene.RunDays(unlock.researchDays);
			Assert.True(Player.localPlayer.techTree.IsRecipeUnlocked(recipe));

			chain.scene.RunDays(4);
			Assert.True(chain.factory.storage.Count(planks) > 0);
			Assert.True(chain.factory.recipeUser.GetProducedInRange(planks, ManagerBehaviour<TimeManager>.instance.today.AddDays(-5), ManagerBehaviour<TimeManager>.instance.today) > 0);
		}
	}
}
