/*
 * Builds the host's game scene in a chosen language and checks localization from several sides:
 * lookups through I18n, localized product names and manager texts, and the language dropdown. It
 * also covers exporting the localization tables to tab-separated files, applying a translation mod
 * built from that export, campaign text keys, importing a TSV file, and the length-pattern table
 * with its debugging mode. The starting language is set through the player preference that the
 * scene reads when it is built. Each test that sets that preference deletes it at the end, so
 * later scenes do not start in its language.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelnoTor.Host;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>
	/// Tests in the Engine collection run one after another, because they share engine singletons
	/// such as I18n.instance, GameData.instance and the PlayerPrefs store.
	/// </summary>
	[Collection("Engine")]
	public class LocalizationTests
	{
		/// <summary>
		/// These are the texts of test.key in English and German, and of test.key2, which only
		/// English defines. Which of them a lookup returns shows which language answered.
		/// </summary>
		private const string English = "This text comes from the current language.";
		private const string German = "Dieser Text kommt aus der aktuellen Sprache.";
		private const string EnglishOnly = "Only English has this text.";

		/// <summary>The host's scene, started with the language the player chose last.</summary>
		private static GameScene SceneIn(string keycode)
		{
			// The preference is written before BuildScene so that the scene starts in that
			// language, as the asserts after each SceneIn call show.
			PlayerPrefs.SetString(LocalizationUi.LanguagePrefKey, keycode);
			return GameSceneFixture.BuildScene();
		}

		/// <summary>Runs a context menu item of a component, as the editor does.</summary>
		private static void RunContextMenu(Component component, string item)
		{
			// Each level of the hierarchy is searched with DeclaredOnly, because GetMethods with
			// NonPublic does not return private methods of base types. The walk stops at the first
			// type that declares a method carrying a ContextMenu attribute with this item text.
			// The item must exist somewhere in the hierarchy, or the walk passes object and
			// BaseType becomes null.
			MethodInfo method = null;
			for (System.Type type = component.GetType(); method == null; type = type.BaseType)
			{
				method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(candidate => candidate.GetCustomAttributes<ContextMenu>().Any(menu => menu.menuItem == item));
			}

			// Context menu methods take no parameters, so the method is invoked with null
			// arguments.
			method.Invoke(component, null);
		}

		private static string Product(string id)
		{
			// Reading a product's name through GameData shows whether the loaded language has
			// reached the game data assets, not only I18n lookups.
			return GameData.instance.GetAsset<ProductDefinition>(id).productName;
		}

		[Fact]
		public void TheChosenLanguageIsShownFallsBackToEnglishAndAChoiceSwitchesIt()
		{
			// The test starts in German so that the later load of English shows up as a change.
			GameScene scene = SceneIn("de-DE");
			var changes = new List<string>();
			// Records every language the dropdown's trigger reports. This checks that only the
			// I18nTest load and the dropdown choice raise the event.
			scene.languageChoice.GetComponent<LanguageChangedEventTrigger>().onLanguageChanged.AddListener(language => changes.Add(language.keycode));

			Assert.Equal("Deutsch", scene.languageChoice.options[scene.languageChoice.value].text);
			Assert.Equal(German, I18n.Get("test.key"));
			// test.key2 exists only in English, so the German lookup falls back to the English
			// text.
			Assert.Equal(EnglishOnly, I18n.Get("test.key2"));
			Assert.Equal("Holz", Product("Wood"));
			Assert.Equal("Hier kann nicht gebaut werden.", LocalizedTextTable.instance.cannotBuildHereError);

			// The game's I18nTest, as a test scene holds it: it looks up, then loads the first language.
			new GameObject("I18nTest").AddComponent<I18nTest>();
			// One frame lets the component start, do its lookups and switch the language.
			EngineLoop.RunFrame();

			// Test 1 and Test 2 run before the load, so they still give the German and fallback
			// texts. Test 3 runs after the first language is loaded, and the asserts below show
			// that language is English.
			Assert.Equal(new[] { "Log: Test 1: " + German, "Log: Test 2: " + EnglishOnly, "Log: Test 3: " + English }, scene.log.Where(line => line.StartsWith("Log: Test ")));
			// Loading a language from code reaches the dropdown trigger exactly once and also
			// moves the dropdown's shown option.
			Assert.Equal(new[] { "en-US" }, changes);
			Assert.Equal("English", scene.languageChoice.options[scene.languageChoice.value].text);
			Assert.Equal("Wood", Product("Wood"));
			Assert.Equal("Cannot build here.", LocalizedTextTable.instance.cannotBuildHereError);

			// Setting the dropdown value acts as a player's choice: it loads German, raises the
			// event again and stores de-DE as the preference.
			scene.languageChoice.value = scene.languageChoice.options.FindIndex(option => option.text == "Deutsch");

			Assert.Equal(new[] { "en-US", "de-DE" }, changes);
			Assert.Equal("Holz", Product("Wood"));
			Assert.Equal("de-DE", PlayerPrefs.GetString(LocalizationUi.LanguagePrefKey));
			PlayerPrefs.DeleteKey(LocalizationUi.LanguagePrefKey);
		}

		[Fact]
		public void TheTablesExportTheirKeysWithAllowedLengthsAndATranslationOfTheExportIsApplied()
		{
			GameScene scene = SceneIn("en-US");
			// The export writes its files to the Localization folder under persistentDataPath.
			string folder = System.IO.Path.Combine(Application.persistentDataPath, "Localization");

			// The managers table is exported with the item that also initializes it. The other two
			// tables are found as scene objects.
			RunContextMenu(scene.managers.GetComponent<GameObjectLocalizationTable>(), "Initialize Table and Export");
			RunContextMenu(Object.FindObjectOfType<GameDataLocalizationTable>(), "Export");
			RunContextMenu(Object.FindObjectOfType<CampaignLocalizationTable>(), "Export");

			string[] gameData = File.ReadAllLines(System.IO.Path.Combine(folder, "GameDataLocalization.txt"));
			// Each exported line holds key, table name, allowed length and English text, separated
			// by tabs. The lengths 64, 24 and 100 match what the length pattern table gives for
			// these keys in the last test.
			Assert.Contains("managers.localizedtexttable.cannotbuildhereerror\tManagers\t64\tCannot build here.", File.ReadAllLines(System.IO.Path.Combine(folder, "Managers.txt")));
			Assert.Contains("wood.productname\tGameDataLocalization\t24\tWood", gameData);
			Assert.Contains("assistant.welcome\tCampaignLocalization\t100\tWelcome to your company.", File.ReadAllLines(System.IO.Path.Combine(folder, "CampaignLocalization.txt")));
			// Language data are no texts to translate.
			Assert.DoesNotContain(gameData, line => line.StartsWith("lang_"));

			// A translator's file of the export comes as a mod: its assets hold the file, its content
			// binds it to German.
			string mods = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-translation-" + System.Guid.NewGuid().ToString("N"));
			// The temporary folder gets a new GUID per run, so no earlier mod folder is picked up.
			string mod = System.IO.Path.Combine(mods, "Translation");
			Directory.CreateDirectory(System.IO.Path.Combine(mod, "assets"));
			Directory.CreateDirectory(System.IO.Path.Combine(mod, "content"));
			// The desc name is that unique folder name, so mod state persisted by other runs does
			// not apply to this mod.
			File.WriteAllText(System.IO.Path.Combine(mod, "desc.json"), JsonConvert.SerializeObject(new ModDesc { name = System.IO.Path.GetFileName(mods) }));
			// Only the wood lines are kept, with the tab-led text Wood replaced by Bauholz. The
			// key, table and length fields stay as exported, which is the format the mod's
			// language data reads back.
			File.WriteAllLines(System.IO.Path.Combine(mod, "assets", "Translation.txt"), gameData.Where(line => line.StartsWith("wood.")).Select(line => line.Replace("\tWood", "\tBauholz")));
			// The LanguageData entry names the assets file Translation as its data and binds it to
			// lang_de-DE.
			File.WriteAllText(System.IO.Path.Combine(mod, "content", "Translation.json"),
				@"{""type"": ""BelnoTor.LanguageData"", ""object"": {""name"": ""Translation"", ""language"": ""lang_de-DE"", ""data"": ""Translation""}}");
			PlayerPrefs.SetString(LocalizationUi.LanguagePrefKey, "de-DE");
			// A new scene over the mods folder loads the translation while starting in German.
			GameSceneFixture.BuildScene(mods);

			// The mod's line overrides the German wood name. IronOre is absent from the file, so
			// it keeps the German text from the game's own data.
			Assert.Equal("Bauholz", Product("Wood"));
			Assert.Equal("Eisenerz", Product("IronOre"));
			PlayerPrefs.DeleteKey(LocalizationUi.LanguagePrefKey);
			Directory.Delete(mods, true);
		}

		[Fact]
		public void CampaignTextsWithTheSameDescriptionShareOneKeyOthersAreKeyedByTheirCampaign()
		{
			SceneIn("de-DE");
			CampaignConfig campaign = Resources.Load<CampaignConfig>("Campaigns/Assistant");

			// Step 0's description is replaced by its German text.
			Assert.Equal("Willkommen in Ihrer Firma.", campaign.steps[0].description);
			// German lacks this step's text, so it stays as English has it.
			Assert.Equal("Grow your company.", campaign.steps[1].description);
			// Every step's first objective has the same description, so they share one key and all
			// receive its single German text.
			Assert.All(campaign.steps, step => Assert.Equal("Machen Sie Gewinn.", step.objectives[0].description));
			PlayerPrefs.DeleteKey(LocalizationUi.LanguagePrefKey);
		}

		[Fact]
		public void ALookupTakesTheCurrentLanguageThenEnglishThenTheCallersValue()
		{
			SceneIn("de-DE");
			var changes = new List<Language>();
			// Counts the language change events that I18n raises itself.
			I18n.instance.languageChanged += changes.Add;

			Assert.Equal(German, I18n.Get("test.key", "x"));
			// The uppercase key still finds the English-only text, so keys match regardless of
			// case.
			Assert.Equal(EnglishOnly, I18n.Get("TEST.KEY2", "x"));
			// When neither language has the key, the caller's default is returned. Without a
			// default, the result is null.
			Assert.Equal("x", I18n.Get("no.such.key", "x"));
			Assert.Null(I18n.Get("no.such.key"));

			// The same language again is no change, unless the load is forced.
			I18n.LoadLanguage(I18n.instance.currentLanguage);
			Assert.Empty(changes);
			// The second argument forces the reload, which raises exactly one event.
			I18n.LoadLanguage(I18n.instance.currentLanguage, true);
			Assert.Single(changes);
			PlayerPrefs.DeleteKey(LocalizationUi.LanguagePrefKey);
		}

		[Fact]
		public void AnImportedFileGivesTheFirstAndLastFieldOfEachLineWithATab()
		{
			string file = System.IO.Path.Combine(Application.persistentDataPath, "Imported.tsv");
			// The file holds a four-field line with an escaped \n, an empty line, a line without a
			// tab, and a two-field line. Only lines with a tab become keys, each taking its first
			// field as key and its last as text, with \n turned into a newline.
			File.WriteAllText(file, "a\tgroup\t10\tFirst\\nSecond\n\nno tab here\nb\tOnly\n");

			ImportedLanguage imported = ImportedLanguage.FromFile(file);

			// The language name is the file name without its extension.
			Assert.Equal("Imported", imported.name);
			Assert.Equal(new[] { new LanguageData.LanguageKey("a", "First\nSecond"), new LanguageData.LanguageKey("b", "Only") }, imported.keys);
		}

		[Fact]
		public void TheFirstMatchingLengthPatternWinsAndTheLengthsShowInDebugging()
		{
			GameScene scene = SceneIn("en-US");
			LocalizationLengthPatternTable lengths = scene.managers.GetComponent<LocalizationLengthPatternTable>();
			// Blank patterns and lengths under one are passed over.
			lengths.entries.Insert(0, new LocalizationLengthPatternTableEntry(" ", 5));
			// Inserted at the front, this entry would win for wood keys if a zero length counted.
			// Because it is skipped, wood.productname still gets 24.
			lengths.entries.Insert(0, new LocalizationLengthPatternTableEntry("wood.*", 0));

			Assert.Equal(24, lengths.GetLength("wood.productname"));
			Assert.Equal(64, lengths.GetLength("managers.x"));
			// A pattern matches the whole key.
			Assert.Equal(100, lengths.GetLength("ui.managers.x"));
			// An empty key has no length and the out value is not used.
			Assert.False(lengths.TryGetLength("", out int none));

			// With debugging on, a lookup returns a placeholder of the allowed length. For a
			// length of 24, that is one @, 22 X and one @.
			I18n.instance.EnableStringLengthDebugging(lengths);
			Assert.Equal("@" + new string('X', 22) + "@", I18n.Get("wood.productname"));
			// Passing null ends the debugging but does not restore the texts: the lookup gives @@.
			// Only the forced reload below brings back Wood.
			I18n.instance.EnableStringLengthDebugging(null);
			Assert.Equal("@@", I18n.Get("wood.productname"));
			I18n.LoadLanguage(I18n.instance.currentLanguage, true);
			Assert.Equal("Wood", I18n.Get("wood.productname"));
			PlayerPrefs.DeleteKey(LocalizationUi.LanguagePrefKey);
		}
	}
}
