using System.IO;
using System.Linq;
using Blueprints;
using Blueprints.BuildModes;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	[Collection("Engine")]
	public class BlueprintTests
	{
		private static BlueprintsPanel Panel => BlueprintsPanel.instance;

		/// <summary>Opens the blueprints panel by its hotkey, starts a new selection, drags it over the rectangle and saves it under the name.</summary>
		private static void SaveSelection(int from, int to, string name)
		{
			if (!Panel.isOpen)
			{
				BuildingTests.PressKey(KeyCode.L);
			}
			BuildingTests.ClickButton(Panel, "New");
			Assert.True(BlueprintCreateMode.instance.enabled);
			NetworksTests.Drag(from, to);
			Panel.nameField.text = name;
			BuildingTests.ClickButton(Panel, "Save");
		}

		private static Blueprint Listed(string name) => Panel.blueprints.FirstOrDefault(b => b.name == name);

		/// <summary>Clicks the panel's entry of the blueprint, which starts placing it.</summary>
		private static void StartPlacing(string name)
		{
			BuildingTests.ClickButton(Panel.entriesParent, name);
			Assert.True(BlueprintPlaceMode.instance.enabled);
		}

		private static int Moved(int target, Vector3 relative) => Tile.GetIndex(Tile.GetPosition(target) + relative);

		[Fact]
		public void ASelectionSavedAsABlueprintIsPlacedElsewhereValidatedPaidAndBuilt()
		{
			Building hq = NetworksTests.GameWithHeadquarters();
			int middle = BuildingTests.FreeTile(4, r => r == hq.region, t => ProductionTests.ByTrees(t + 2 * World.Size));
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			NetworksTests.Drag(middle - 3, middle + 3);
			double beforeHarvester = BuildingTests.Balance(Player.localPlayer);
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			BuildingTests.ClickAt(middle + 2 * World.Size);
			Building harvester = ManagerBehaviour<BuildingManager>.instance.GetBuilding(middle + 2 * World.Size);
			double harvesterCost = beforeHarvester - BuildingTests.Balance(Player.localPlayer);
			EditMode.StopEditModes();

			SaveSelection(middle - 4 - World.Size, middle + 4 + 3 * World.Size, "Yard");

			Assert.True(File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "Blueprints/Yard.layout")));
			Blueprint blueprint = Listed("Yard");
			Assert.Same(harvester.prefab, (Building)blueprint.buildingsData.Single().prefabIdentifier.GetPrefab());
			// The road's seven tiles lie three to either side of the middle of the selection.
			Assert.Equal(Enumerable.Range(-3, 7), blueprint.connectivityData.Select(d => Mathf.RoundToInt(d.position.x)).OrderBy(x => x));
			Assert.All(blueprint.connectivityData, d => Assert.Equal("Road", d.networkName));

			// On the headquarters the site is blocked: nothing is built or paid.
			StartPlacing("Yard");
			double before = BuildingTests.Balance(Player.localPlayer);
			BuildingTests.ClickAt(hq.tile);
			Assert.Contains("CANNOT BUILD HERE", BuildingTests.Tooltip);
			Assert.Equal(before, BuildingTests.Balance(Player.localPlayer));
			Assert.True(BlueprintPlaceMode.instance.enabled);

			int target = BuildingTests.FreeTile(3, r => r == hq.region, t => (Mathf.Abs(Tile.GetCoordinates(t).x - Tile.GetCoordinates(middle).x) > 7 || Mathf.Abs(Tile.GetCoordinates(t).y - Tile.GetCoordinates(middle).y) > 7) && ProductionTests.ByTrees(Moved(t, blueprint.buildingsData[0].position)));
			BuildingTests.ClickAt(target);

			Building copy = ManagerBehaviour<BuildingManager>.instance.GetBuilding(Moved(target, blueprint.buildingsData[0].position));
			Assert.Same(harvester.prefab, copy.prefab);
			Assert.Same(Player.localPlayer, copy.buildingOwner);
			Assert.All(blueprint.connectivityData, d => Assert.Same(Player.localPlayer, NetworksTests.Roads.GetOwner(Moved(target, d.position))));
			Assert.True(NetworksTests.Roads.IsConnected(Moved(target, blueprint.connectivityData[0].position), Moved(target, blueprint.connectivityData[0].position) + 1));
			Assert.Equal(before - harvesterCost - 7 * 40, BuildingTests.Balance(Player.localPlayer));
			Assert.False(BlueprintPlaceMode.instance.enabled);
		}
	}
}
