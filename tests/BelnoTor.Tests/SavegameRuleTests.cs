using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BelnoTor.Host;
using Newtonsoft.Json;
using Xunit;

namespace BelnoTor.Tests
{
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
	}
}
