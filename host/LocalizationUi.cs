using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>
	/// The languages of the game scene: the base game's languages, which come as content (the
	/// translation files and content files of data/Languages); the localization tables of the
	/// scene's managers, of the game data and of the campaigns, each beside the allowed text
	/// lengths, with their settings from data/Scene; the language the player chose last, else the
	/// system's; and the options' language choice.
	/// </summary>
	public static class LocalizationUi
	{
		public const string LanguagesFolder = "Languages";

		/// <summary>The PlayerPrefs key of the chosen language's keycode.</summary>
		public const string LanguagePrefKey = "BelnoTor.Language";

		public static TMP_Dropdown Build(GameObject managers)
		{
			LoadLanguages();
			// The tables as the scene holds them, the managers' one initialized.
			AddTable<GameObjectLocalizationTable>(managers).InitializeTable();
			AddTable<GameDataLocalizationTable>(new GameObject("GameDataLocalization"));
			AddTable<CampaignLocalizationTable>(new GameObject("CampaignLocalization"));
			List<Language> languages = I18n.GetLanguages().ToList();
			I18n.LoadLanguage(StartLanguage(languages));
			return CreateLanguageChoice(languages);
		}

		/// <summary>
		/// The base game's languages, as a mod's assets and content: each translation file becomes
		/// an ImportedLanguage of the game data, then the content files make the Language and
		/// LanguageData assets from it. Once, with the base module's data: where mods load, before
		/// them, so that their translations may name these languages.
		/// </summary>
		public static void LoadLanguages()
		{
			string folder = System.IO.Path.Combine(Application.dataPath, LanguagesFolder);
			string[] translations = Directory.GetFiles(folder, "*.txt");
			if (GameData.instance.GetAsset<ImportedLanguage>(System.IO.Path.GetFileNameWithoutExtension(translations[0])))
			{
				return;
			}

			foreach (string file in translations.OrderBy(file => file))
			{
				GameData.instance.AddAsset(ImportedLanguage.FromFile(file));
			}

			ContentLoader content = new GameObject("LanguageContent").AddComponent<ContentLoader>();
			content.StartLoadingMod();
			foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(file => file))
			{
				content.LoadContent(file);
			}

			content.FinishLoadingMod();
		}

		private static T AddTable<T>(GameObject owner) where T : LocalizationTable
		{
			GameScene.AddWithSettings(owner, typeof(LocalizationLengthPatternTable));
			return (T) GameScene.AddWithSettings(owner, typeof(T));
		}

		/// <summary>
		/// The language whose keycode the player chose last, else the system's language (the same
		/// keycode, else the same language code, as "de" of "de-AT"), else the first.
		/// </summary>
		private static Language StartLanguage(List<Language> languages)
		{
			string keycode = PlayerPrefs.GetString(LanguagePrefKey, CultureInfo.CurrentUICulture.Name);
			string code = keycode.Split('-')[0];
			return languages.Find(language => language.keycode == keycode) ?? languages.Find(language => language.keycode.Split('-')[0] == code) ?? languages[0];
		}

		/// <summary>
		/// The options' language choice: the languages' names, where a choice loads that language
		/// and keeps it for the next start; its LanguageChangedEventTrigger keeps it showing the
		/// loaded language, however that was loaded.
		/// </summary>
		private static TMP_Dropdown CreateLanguageChoice(List<Language> languages)
		{
			var ui = new GameObject("LanguageChoice");
			TMP_Dropdown choice = ui.AddComponent<TMP_Dropdown>();
			choice.AddOptions(languages.Select(language => language.displayName).ToList());
			choice.SetValueWithoutNotify(languages.IndexOf(I18n.instance.currentLanguage));
			choice.onValueChanged.AddListener(index =>
			{
				PlayerPrefs.SetString(LanguagePrefKey, languages[index].keycode);
				I18n.LoadLanguage(languages[index]);
			});
			ui.AddComponent<LanguageChangedEventTrigger>().onLanguageChanged.AddListener(language => choice.SetValueWithoutNotify(languages.IndexOf(language)));
			return choice;
		}
	}
}
