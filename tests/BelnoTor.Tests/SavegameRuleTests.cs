using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BelnoTor.Host;
using Newtonsoft.Json;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>Two savegame updaters that the game hasn't: the locator finds them in this assembly.</summary>
	public static class TestUpdaters
	{
		public static readonly List<string> Steps = new List<string>();

		public class ToVersion2 : SavegameUpdaterSystem.Updater
		{
			public override int version => 2;

			public override void UpdateSavegame(Savegame savegame) => Steps.Add("savegame " + savegame.version + "->2");

			public override void UpdateLoadedWorld(World world) => Steps.Add("world 2");
		}

		public class ToVersion1 : SavegameUpdaterSystem.Updater
		{
			public override int version => 1;

			public override void UpdateSavegame(Savegame savegame) => Steps.Add("savegame " + savegame.version + "->1");

			public override void UpdateLoadedWorld(World world) => Steps.Add("world 1");
		}
	}

	[Collection("Engine")]
	public class SavegameRuleTests
	{
		/// <summary>
		/// Each saved manager, entity and entity component of the savegame with its saved fields, one
		/// a line; without the fields that the game sets anew in the frame after a load: the day's
		/// progress and the rival's turn run on, a town's desired population is set to its population,
		/// and the open auction starts again for its agents, which draw their limit and hesitation.
		/// </summary>
		private static string[] Describe(Savegame savegame)
		{
			var lines = new List<string>();
			foreach (ManagerSaveData manager in savegame.managers)
			{
				lines.Add(manager.typeName + " " + JsonConvert.SerializeObject(manager.fields));
				foreach (EntitySaveData entity in manager.entities)
				{
					lines.Add(" " + entity.typeName + " " + entity.guid + " " + JsonConvert.SerializeObject(entity.constructorParams) + " " + JsonConvert.SerializeObject(entity.fields));
					lines.AddRange(entity.components.Select(c => "  " + c.typeName + " " + c.guid + " " + JsonConvert.SerializeObject(c.fields)));
				}
			}

			return lines.Select(line => Regex.Replace(line, "\"(_dayProgress|_turnPending|_desiredPopulation|_moneyThreshold|_hesitationTimer)\":[^,}]*", "")).ToArray();
		}

		/// <summary>
		/// Every kind the savegame marks (managers, their entity lists, entities made again through
		/// their constructors, entity components, game data references, special-serialized objects
		/// and the savegame collections) comes back with each saved field's value: the loaded game
		/// saves to the same data.
		/// </summary>
		[Fact]
		public void EachSavedKindComesBackWithItsFieldValues()
		{
			GameScene scene = GameSceneFixture.NewGame(7, 64, aiCount: 1);
			Assert.True(scene.RunUntilWorldReady());
			Building hq = BuildingTests.PlaceHeadquarters();
			BuildingTests.RunCommand("Gatherers");
			BuildingTests.Entry("Harvester").Invoke();
			BuildingTests.ClickAt(BuildingTests.FreeTile(2, r => r == hq.region));
			scene.RunDays(2);
			Savegame savegame = ManagerBehaviour<SavegameManager>.instance.CreateSavegame();
			string path = Path.Combine(SavegameStorage.folder, "Rules.sav");
			SavegameStorage.SaveSavegameAt(path, savegame, SavegameHeader.Create("Rules"));

			GameScene loaded = GameSceneFixture.BuildScene();
			loaded.LoadGame(path);
			Assert.True(loaded.RunUntilWorldReady(), string.Join("\n", loaded.log.Where(line => !line.StartsWith("Log"))));
			string[] before = Describe(savegame);
			foreach (string kind in new[] { "StorageSavegameDictionary", "MoneyManager+Balances", "HelpManager+HelpInfoHashSet", "BelnoTor.Bid,", "\"typeName\":\"BelnoTor.ProductDefinition\"" })
			{
				Assert.Contains(before, line => line.Contains(kind));
			}

			string[] after = Describe(ManagerBehaviour<SavegameManager>.instance.CreateSavegame());
			string changed = string.Join("\n", before.Except(after).Select(l => "- " + l).Concat(after.Except(before).Select(l => "+ " + l)));
			Assert.True(changed == "", changed);
		}

		/// <summary>
		/// The game has no updater yet (its savegames are of version 0); with the two of this
		/// assembly, an older savegame goes through each newer one in version order, then the
		/// loaded world through those that changed it.
		/// </summary>
		[Fact]
		public void AnOlderSavegameGoesThroughEachNewerUpdaterInVersionOrder()
		{
			Assert.Empty(new ReflectionBasedSavegameUpdaterLocator().FindUpdaters());
			var expected = new Dictionary<int, string[]>
			{
				[0] = new[] { "savegame 0->1", "savegame 1->2", "world 1", "world 2" },
				[1] = new[] { "savegame 1->2", "world 2" }
			};
			foreach (KeyValuePair<int, string[]> steps in expected)
			{
				TestUpdaters.Steps.Clear();
				var updater = new SavegameUpdaterSystem(new ReflectionBasedSavegameUpdaterLocator(typeof(TestUpdaters).Assembly));
				var savegame = new Savegame { version = steps.Key };
				updater.UpdateSavegame(savegame);
				updater.UpdateLoadedWorld(null);
				Assert.Equal(2, savegame.version);
				Assert.Equal(steps.Value, TestUpdaters.Steps);
			}
		}
	}
}
