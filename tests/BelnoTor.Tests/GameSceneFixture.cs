using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelnoTor.Host;
using UnityEngine;

namespace BelnoTor.Tests
{
	/// <summary>
	/// Points the engine stand-in at the repository's data/ and at a temporary folder for what the
	/// game writes, and starts each game from a fresh engine.
	/// </summary>
	public static class GameSceneFixture
	{
		static GameSceneFixture()
		{
			string folder = typeof(GameSceneFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepositoryFolder").Value;
			Environment.SetEnvironmentVariable(Application.GameDataVariable, System.IO.Path.Combine(folder, "data"));
			string written = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belnotor-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(written);
			Environment.SetEnvironmentVariable(Application.DataDirVariable, written);
		}

		/// <summary>A new game from the host's scene, run until the world is ready.</summary>
		public static GameScene NewGame(int seed, int size, string composition = null, int aiCount = 2)
		{
			GameScene scene = BuildScene();
			WGComposition wgComposition = composition != null ? Resources.Load<WGComposition>(composition) : null;
			scene.StartNewGame(scene.CreateWorldParameters(seed, size, aiCount), GameScene.LoadDifficulty("Normal"), wgComposition);
			return scene;
		}

		/// <summary>The game scene; with a mods folder, after the host's mod loading from it.</summary>
		public static GameScene BuildScene(string modsPath = null, Action<string> print = null)
		{
			StartEngine(modsPath, print);
			return GameScene.Build();
		}

		/// <summary>A fresh engine; with a mods folder, the host's start up to the main menu, after its mod loading from it.</summary>
		public static void StartEngine(string modsPath = null, Action<string> print = null)
		{
			EngineLoop.Reset();
			// A new start of the engine reloads the scripts, which clears I18n's flag that the last run quit.
			typeof(I18n).GetField("_quittingApp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			if (GameData.instance)
			{
				UnityEngine.Object.DestroyImmediate(GameData.instance);
			}

			if (modsPath != null)
			{
				ModLoading.Load(print ?? (status => { }), modsPath);
			}
		}
	}
}
