/*
 * Runs a game without a player from the command line. The options become a name-to-value map, and
 * that map picks one of four ways to set up a scene: a scenario, a saved game, the new game
 * screen's path, or a direct world setup with an optional composition, tutorial and campaign.
 * Frames then run until the world is ready, the local headquarters is optionally placed, the days
 * run and a summary is printed. Exit code 0 means success, 2 a bad argument or missing asset, and
 * 1 a failure in mod loading, world generation or headquarters placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor.Host
{
	/// <summary>
	/// The start: builds the game scene, stages a new game from the arguments, runs frames until the
	/// world is ready and then for the given number of in-game days, and prints a summary.
	/// </summary>
	public static class Program
	{
		private const string Usage = "Usage: Host [--seed N] [--size N] [--days N] [--ai N] [--difficulty NAME] [--composition PATH] [--load PATH] [--tutorial NAME] [--hq yes] [--scenario NAME] [--campaign NAME]";

		public static int Main(string[] args)
		{
			// Option parsing and number conversion both throw ArgumentException, so one catch
			// covers every malformed command line; the defaults are seed 1, size 64, 3 days and 2
			// AI players.
			Dictionary<string, string> options;
			int seed, size, days, aiCount;
			try
			{
				options = ParseOptions(args);
				seed = Number(options, "seed", 1);
				size = Number(options, "size", 64);
				days = Number(options, "days", 3);
				aiCount = Number(options, "ai", 2);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine(Usage);
				return 2;
			}

			if (ModLoading.Load(Console.WriteLine).loadingModsFailed)
			{
				return 1;
			}

			// Resources.Load yields null for an unknown path, so a composition that was named but
			// not found is reported below rather than silently dropped.
			WGComposition composition = options.TryGetValue("composition", out string path) ? Resources.Load<WGComposition>(path) : null;
			if (options.ContainsKey("composition") && !composition)
			{
				Console.Error.WriteLine("No world generation composition at '" + path + "'.");
				return 2;
			}

			// The module's assistant campaign is started as the new game screen's assistant option starts it.
			bool assistant = options.TryGetValue("campaign", out string named) && named == CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.assistantCampaign?.name;
			GameScene scene;
			// A scenario wins over a load, which wins over a new game. The new game screen path is
			// taken only with no composition, no tutorial, and either no campaign or the module's
			// assistant campaign; every other combination is staged directly on a freshly built
			// scene.
			if (options.TryGetValue("scenario", out string scenario))
			{
				scene = ScenarioUi.StartScenario(scenario, out string error);
				if (scene == null)
				{
					Console.Error.WriteLine(error);
					return 2;
				}
			}
			else if (options.TryGetValue("load", out string savegame))
			{
				scene = GameScene.Build();
				scene.LoadGame(savegame);
			}
			else if (!composition && !options.ContainsKey("tutorial") && (assistant || !options.ContainsKey("campaign")))
			{
				// A new game starts as a player starts it: through the main menu's new game screen.
				scene = NewGameUi.StartNewGame(seed, size, aiCount, options.TryGetValue("difficulty", out string preset) ? preset : "Normal", out string error, assistant);
				if (scene == null)
				{
					Console.Error.WriteLine(error);
					return 2;
				}
			}
			else
			{
				scene = GameScene.Build();
				WorldParameters world = scene.CreateWorldParameters(seed, size, aiCount);
				// The assignment inside the condition stores the tutorial on the world parameters
				// and tests it at once, so a named tutorial that does not load fails here.
				if (options.TryGetValue("tutorial", out string tutorial) && !(world.tutorial = Resources.Load<Tutorial>("Tutorial/" + tutorial)))
				{
					Console.Error.WriteLine("No tutorial at 'Tutorial/" + tutorial + "'.");
					return 2;
				}

				// An explicit composition wins; otherwise the tutorial is asked for one, with
				// world.tutorial still null when no tutorial was named.
				composition = composition ? composition : TutorialUi.WorldComposition(world.tutorial);
				if (options.TryGetValue("campaign", out string campaign) && !CampaignUi.StageCampaign(world, campaign))
				{
					Console.Error.WriteLine("No campaign at 'Campaigns/" + campaign + "'.");
					return 2;
				}

				scene.StartNewGame(world, GameScene.LoadDifficulty(options.TryGetValue("difficulty", out string difficulty) ? difficulty : "Normal"), composition);
			}

			// On failure the World manager's generation result carries the message; a null result
			// means the world simply never became ready.
			if (!scene.RunUntilWorldReady())
			{
				WGResult result = ManagerBehaviour<World>.instance.generationResult;
				Console.Error.WriteLine("The world could not be generated or loaded: " + (result != null ? result.message : "it never became ready"));
				return 1;
			}

			// --hq takes effect only with the exact value yes, and only once the world exists.
			if (options.TryGetValue("hq", out string hq) && hq == "yes" && !AiUi.PlaceLocalHeadquarters())
			{
				Console.Error.WriteLine("The headquarters found no place.");
				return 1;
			}

			scene.RunDays(days);
			Console.WriteLine(scene.Summary());
			return 0;
		}

		private static Dictionary<string, string> ParseOptions(string[] args)
		{
			var options = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (!args[i].StartsWith("--") || i + 1 >= args.Length)
				{
					throw new ArgumentException("Unexpected argument '" + args[i] + "'.");
				}

				// Every option must be --name followed by a value, and a repeated name keeps its
				// last value: --days 5 --days 7 gives 7 days, while a trailing --seed with no
				// value throws.
				options[args[i].Substring(2)] = args[++i];
			}

			return options;
		}

		private static int Number(Dictionary<string, string> options, string name, int defaultValue)
		{
			if (!options.TryGetValue(name, out string text))
			{
				return defaultValue;
			}

			// int.TryParse rejects fractions, so --days 1.5 throws instead of rounding.
			if (!int.TryParse(text, out int value))
			{
				throw new ArgumentException("--" + name + " takes a whole number, not '" + text + "'.");
			}

			return value;
		}
	}
}
