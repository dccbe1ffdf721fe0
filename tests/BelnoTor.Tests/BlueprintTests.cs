/*
 * Drives the blueprint feature through the same UI a player uses. A selection starts with the
 * panel's New button and is dragged over a rectangle of tiles, then saved under the name typed
 * into the panel. It is placed by clicking the panel entry of that name and then a target tile.
 * The helpers use the BlueprintsPanel singleton and assert that the create or place mode is
 * enabled before going on, and Moved maps a position stored relative to the selection onto the
 * tile it lands on around a target. The tests cover copied buildings and roads with their costs,
 * bridges, the size limits, empty selections and workshop upload.
 */
using System.IO;
using System.Linq;
using Blueprints;
using Blueprints.BuildModes;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>
	/// Shares the Engine collection with the other engine tests, so xUnit runs none of them in
	/// parallel; they all step the static EngineLoop and read singletons such as the panel and the
	/// modes.
	/// </summary>
	[Collection("Engine")]
	public class BlueprintTests
	{
		private static BlueprintsPanel Panel => BlueprintsPanel.instance;

		/// <summary>Opens the blueprints panel by its hotkey, starts a new selection and drags it over the rectangle.</summary>
		private static void Select(int from, int to)
		{
			// The L key is pressed only while the panel is closed, so a second selection within
			// one test goes straight to the New button.
			if (!Panel.isOpen)
			{
				BuildingTests.PressKey(KeyCode.L);
			}
			BuildingTests.ClickButton(Panel, "New");
			// A failure here points at the New button rather than at a blueprint that is missing
			// later.
			Assert.True(BlueprintCreateMode.instance.enabled);
			// Both tiles are corners of the selected rectangle; tile indices step by one along a
			// row and by World.Size from row to row, as the callers' arithmetic relies on.
			NetworksTests.Drag(from, to);
		}

		private static void Save(string name)
		{
			// The typed name is both what Listed and StartPlacing look up and the saved file's
			// name, as Yard.layout shows.
			Panel.nameField.text = name;
			BuildingTests.ClickButton(Panel, "Save");
		}

		private static void SaveSelection(int from, int to, string name)
		{
			Select(from, to);
			Save(name);
		}

		/// <summary>
		/// Gives null when nothing of that name is listed, which is how the tests see that a save
		/// was refused.
		/// </summary>
		private static Blueprint Listed(string name) => Panel.blueprints.FirstOrDefault(b => b.name == name);

		/// <summary>Clicks the panel's entry of the blueprint, which starts placing it.</summary>
		private static void StartPlacing(string name)
		{
			// The entry is found as the child named after the blueprint under entriesParent.
			BuildingTests.ClickButton(Panel.entriesParent, name);
			Assert.True(BlueprintPlaceMode.instance.enabled);
		}

		/// <summary>
		/// Turns the target into a world position, adds the stored offset and turns the sum back
		/// into a tile index, so a building stored two tiles right of its selection's middle lands
		/// two tiles right of the clicked target.
		/// </summary>
		private static int Moved(int target, Vector3 relative) => Tile.GetIndex(Tile.GetPosition(target) + relative);

		/// <summary>Whether the tiles from <paramref name="across"/> left to right of the tile, <paramref name="below"/> under it and <paramref name="above"/> over it can be built on and lie in its region.</summary>
		private static bool FreeAround(int tile, int across, int below, int above)
		{
			Int2 at = Tile.GetCoordinates(tile);
			Region region = RegionManager.instance.GetRegionByTile(tile);
			// Example: across 4, below 1 and above 3 check 9 columns by 5 rows, 45 tiles, and stop
			// at the first tile that is blocked or in another region.
			for (int dy = -below; dy <= above; dy++)
			{
				for (int dx = -across; dx <= across; dx++)
				{
					int t = Tile.GetIndex(at.x + dx, at.y + dy);
					// Regions are compared by reference with the centre tile's region, so a square
					// that straddles a border fails even where every tile is buildable.
					if (ManagerBehaviour<World>.instance.block.IsBlocked(t, BlockReason.CantBuild) || RegionManager.instance.GetRegionByTile(t) != region)
					{
						return false;
					}
				}
			}

			return true;
		}

		[Fact]
		public void ASelectionSavedAsABlueprintIsPlacedElsewhereValidatedPaidAndBuilt()
		{
			Building hq = NetworksTests.GameWithHeadquarters(6);
			// A site clear of the town's buildings for the selection below: the road's row and the harvester's rows over it.
			int middle = BuildingTests.FreeTile(2, r => r == hq.region, t => FreeAround(t, 4, 1, 3) && ProductionTests.ByTrees(t + 2 * World.Size));
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			// Seven road tiles, middle − 3 to middle + 3, in the middle row.
			NetworksTests.Drag(middle - 3, middle + 3);
			double beforeHarvester = BuildingTests.Balance(Player.localPlayer);
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			BuildingTests.ClickAt(middle + 2 * World.Size);
			Building harvester = ManagerBehaviour<BuildingManager>.instance.GetBuilding(middle + 2 * World.Size);
			// Measured as the balance difference around the click, so the final check does not
			// depend on a fixed harvester price.
			double harvesterCost = beforeHarvester - BuildingTests.Balance(Player.localPlayer);
			// Ends whatever edit mode the road and harvester left active before the panel takes
			// the next clicks.
			EditMode.StopEditModes();

			// The corners lie one row below and three rows above, four columns to either side.
			// That is the 9 by 5 rectangle FreeAround checked, holding the road row and the
			// harvester two rows above it.
			SaveSelection(middle - 4 - World.Size, middle + 4 + 3 * World.Size, "Yard");

			// Saving writes Blueprints/<name>.layout under the persistent data path.
			Assert.True(File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "Blueprints/Yard.layout")));
			Blueprint blueprint = Listed("Yard");
			// Single also shows that the road tiles were not saved as buildings; the stored prefab
			// identifier resolves back to the very prefab the harvester was built from.
			Assert.Same(harvester.prefab, (Building)blueprint.buildingsData.Single().prefabIdentifier.GetPrefab());
			// The road's seven tiles lie three to either side of the middle of the selection.
			Assert.Equal(Enumerable.Range(-3, 7), blueprint.connectivityData.Select(d => Mathf.RoundToInt(d.position.x)).OrderBy(x => x));
			Assert.All(blueprint.connectivityData, d => Assert.Equal("Road", d.networkName));

			// On the headquarters the site is blocked: nothing is built or paid.
			StartPlacing("Yard");
			double before = BuildingTests.Balance(Player.localPlayer);
			// The headquarters' tile cannot hold the yard, so the click may only show the reason.
			BuildingTests.ClickAt(hq.tile);
			Assert.Contains("CANNOT BUILD HERE", BuildingTests.Tooltip);
			Assert.Equal(before, BuildingTests.Balance(Player.localPlayer));
			// A refused click leaves the place mode on for another try, while the successful click
			// below ends it.
			Assert.True(BlueprintPlaceMode.instance.enabled);

			// The target needs a 7 by 7 free square, lying more than seven tiles from middle along
			// x or y, with trees beside the spot where the harvester would land.
			int target = BuildingTests.FreeTile(3, r => r == hq.region, t => (Mathf.Abs(Tile.GetCoordinates(t).x - Tile.GetCoordinates(middle).x) > 7 || Mathf.Abs(Tile.GetCoordinates(t).y - Tile.GetCoordinates(middle).y) > 7) && ProductionTests.ByTrees(Moved(t, blueprint.buildingsData[0].position)));
			BuildingTests.ClickAt(target);

			Building copy = ManagerBehaviour<BuildingManager>.instance.GetBuilding(Moved(target, blueprint.buildingsData[0].position));
			Assert.Same(harvester.prefab, copy.prefab);
			Assert.Same(Player.localPlayer, copy.buildingOwner);
			Assert.All(blueprint.connectivityData, d => Assert.Same(Player.localPlayer, NetworksTests.Roads.GetOwner(Moved(target, d.position))));
			// The first stored road tile must be linked to the tile one index further along its
			// row.
			Assert.True(NetworksTests.Roads.IsConnected(Moved(target, blueprint.connectivityData[0].position), Moved(target, blueprint.connectivityData[0].position) + 1));
			// The road's tile at the harvester's entrance comes with the harvester.
			Assert.Equal(before - harvesterCost - 6 * 40, BuildingTests.Balance(Player.localPlayer));
			Assert.False(BlueprintPlaceMode.instance.enabled);
		}

		[Fact]
		public void ABridgeOfABlueprintIsValidatedPaidAndBuiltWhereItIsPlaced()
		{
			NetworksTests.GameWithHeadquarters();
			// Past the first two rows, finds a tile that can hold road, has a road-capable tile
			// before it and has at least two water tiles after it.
			int shore = NetworksTests.FindInRow(tile => tile > 2 * World.Size && NetworksTests.CanHoldRoad(tile - 1) && NetworksTests.CanHoldRoad(tile) && World.Water.IsWater(tile + 1) && World.Water.IsWater(tile + 2));
			int landing = shore + 1;
			// Walks to the first dry tile after the water; for shore 100 with water at 101 to 103,
			// landing is 104.
			while (World.Water.IsWater(landing))
			{
				landing++;
			}
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			// The road runs from one tile before the shore to one past the landing, so it must
			// cross the water; the checks below expect exactly one bridge from it.
			NetworksTests.Drag(shore - 1, landing + 1);
			EditMode.StopEditModes();

			// One row below the road to one row above it.
			SaveSelection(shore - 1 - World.Size, landing + 1 + World.Size, "Crossing");

			Blueprint blueprint = Listed("Crossing");
			BridgeData bridge = blueprint.bridgesData.Single();
			// The ramps sit at the shore and the landing: 104 − 100 = 4 apart in the example.
			Assert.Equal(landing - shore, Mathf.RoundToInt(bridge.rampTwoPos.x - bridge.rampOnePos.x));
			// The bridge's road ends are the drag's ends, shore − 1 and landing + 1: 6 apart in
			// the example.
			Assert.Equal(landing + 2 - shore, Mathf.RoundToInt(bridge.roadTwoPos.x - bridge.roadOnePos.x));
			// Tiles between the ramps belong to the bridge, not to the stored road tiles.
			Assert.DoesNotContain(blueprint.connectivityData, d => Mathf.RoundToInt(d.position.x) > bridge.rampOnePos.x && d.position.x < bridge.rampTwoPos.x);

			// The number of tiles the crossing spans, shore − 1 to landing + 1 inclusive: 7 in the
			// example.
			int length = landing + 3 - shore;
			// The 2 × length tiles from target − length on, 14 in the example, must be dry, able
			// to hold road and free of road, so the bridge is rebuilt over land.
			int target = NetworksTests.FindInRow(tile => tile > 2 * World.Size && Enumerable.Range(tile - length, 2 * length).All(t => NetworksTests.CanHoldRoad(t) && !World.Water.IsWater(t) && !NetworksTests.Roads.At(t)));
			StartPlacing("Crossing");
			double before = BuildingTests.Balance(Player.localPlayer);
			BuildingTests.ClickAt(target);

			int roadOne = Moved(target, bridge.roadOnePos);
			// The bridge module maps the moved first road end to an exit, which must be the moved
			// second road end.
			Assert.True(NetworksTests.Roads.GetModule<TunnelBridgeModule>().TryGetBridgeExit(roadOne, out int exit));
			Assert.Equal(Moved(target, bridge.roadTwoPos), exit);
			// Only the fact that something was paid is checked, not the amount.
			Assert.True(before > BuildingTests.Balance(Player.localPlayer));
			Assert.False(BlueprintPlaceMode.instance.enabled);
		}

		[Fact]
		public void AnEmptySelectionOrOneOverTheTileOrBuildingLimitIsNotSaved()
		{
			Building hq = NetworksTests.GameWithHeadquarters();
			EditMode.StopEditModes();
			// A one-tile selection on the headquarters holds the headquarters alone.
			Select(hq.tile, hq.tile);
			BlueprintCreationData selection = BlueprintCreateMode.instance.creationData;
			Assert.Same(hq, selection.buildings.Single());

			// The creation data is filled directly with indices 0 to maxTilesAmount, one over the
			// tile limit, without dragging a rectangle that big.
			selection.connectivityTiles.AddRange(Enumerable.Range(0, BlueprintCreationData.maxTilesAmount + 1));
			Save("Limits");
			// The refused save lists nothing and keeps the create mode on with the same selection.
			Assert.Null(Listed("Limits"));
			Assert.True(BlueprintCreateMode.instance.enabled);

			// This brings the tiles to exactly the limit, while the buildings (the headquarters
			// plus maxBuildingsAmount copies of it) go one over.
			selection.connectivityTiles.RemoveAt(0);
			selection.buildings.AddRange(Enumerable.Repeat(hq, BlueprintCreationData.maxBuildingsAmount));
			// The name field still holds Limits, so only the button is clicked.
			BuildingTests.ClickButton(Panel, "Save");
			Assert.Null(Listed("Limits"));

			// Reaching both limits exactly is allowed.
			selection.buildings.RemoveAt(0);
			BuildingTests.ClickButton(Panel, "Save");
			Assert.NotNull(Listed("Limits"));

			// A tile with no building, free together with the eight tiles around it.
			int empty = BuildingTests.FreeTile(1, tileTest: t => ManagerBehaviour<BuildingManager>.instance.GetBuilding(t) == null);
			SaveSelection(empty, empty, "Nothing");
			// The reference taken at the start is checked, so the create mode is expected to reuse
			// and clear the same creation data for a new selection.
			Assert.True(selection.IsEmpty());
			Assert.Null(Listed("Nothing"));
		}

		[Fact]
		public void ABlueprintUploadedToTheWorkshopIsCreatedUpdatedAndFoundStillThere()
		{
			Building hq = NetworksTests.GameWithHeadquarters();
			// A 7 by 7 free square in the headquarters' region.
			int middle = BuildingTests.FreeTile(3, r => r == hq.region);
			NetworksTests.NetworkEntry<StandardNetworkConstructionBarMenuEntryViewModel>("Dirt road").Invoke();
			// Five road tiles inside a one-row selection of seven tiles; the 5x1 in the
			// description below counts the road, not the selection.
			NetworksTests.Drag(middle - 2, middle + 2);
			EditMode.StopEditModes();
			SaveSelection(middle - 3, middle + 3, "Shared");
			// Clicking the entry also leaves it as the panel's selected blueprint, which is read
			// back after the upload; the placing that the click starts is stopped at once.
			StartPlacing("Shared");
			EditMode.StopEditModes();

			BuildingTests.ClickButton(Panel, "Upload");

			Blueprint blueprint = Panel.selected;
			Assert.True(blueprint.isInTheWorkshop);
			// The uploaded item's folder under LocalSteam.workshopFolder is named by its id and
			// holds the layout file.
			string item = System.IO.Path.Combine(Steamworks.LocalSteam.workshopFolder, blueprint.workshopId.ToString());
			Assert.True(File.Exists(System.IO.Path.Combine(item, "Shared.layout")));
			// A details query for the one published id, whose first result carries the title, tags
			// and description.
			Steamworks.UGCQueryHandle_t query = Steamworks.SteamUGC.CreateQueryUGCDetailsRequest(new[] { new Steamworks.PublishedFileId_t(blueprint.workshopId) }, 1);
			Assert.True(Steamworks.SteamUGC.GetQueryUGCResult(query, 0, out Steamworks.SteamUGCDetails_t details));
			// Only the end of the title is checked.
			Assert.EndsWith(" Shared", details.m_rgchTitle);
			Assert.Equal("Layout", details.m_rgchTags);
			Assert.Equal("Size: 5x1", details.m_rgchDescription);

			// Saving another lists the workshop's copy too, and the check finds the uploaded one still there.
			SaveSelection(middle - 3, middle + 3, "Other");
			// Runs the callbacks so that answers from the workshop reach the panel before the list
			// is checked.
			Steamworks.SteamAPI.RunCallbacks();
			Assert.Contains(Panel.blueprints, b => b.name == "Shared" && b.isLoadedFromWorkshop);
			// The local copy keeps the uploaded id and its in-workshop mark.
			Blueprint saved = Panel.blueprints.Single(b => b.name == "Shared" && !b.isLoadedFromWorkshop);
			Assert.Equal(blueprint.workshopId, saved.workshopId);
			Assert.True(saved.isInTheWorkshop);

			// Gone from the workshop, the check marks it.
			Directory.Delete(item, true);
			SaveSelection(middle - 3, middle + 3, "Other");
			Steamworks.SteamAPI.RunCallbacks();
			// Single holds now because the workshop's copy is no longer listed beside the local
			// one.
			Assert.False(Panel.blueprints.Single(b => b.name == "Shared").isInTheWorkshop);
		}
	}
}
