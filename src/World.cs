using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The square map of tiles: terrain height, biomes, water and block reasons per tile, and the
	/// seeded random generator that world generation and the game draw from.
	/// </summary>
	public partial class World : ManagerBehaviour<World>
	{
		/// <summary>
		/// Side length of the square chunks that terrain updates and meshes are split into.
		/// </summary>
		public const int REGION_SIZE = 16;

		public static int Size { get; private set; }
		public static int SizeIndex { get; private set; }

		public static WorldHeight Height => instance.height;
		public static WorldBiomes Biomes => instance.biomes;
		public static WorldWater Water => instance.water;
		public static WorldBlock Block => instance.block;
		public static WorldVisuals Visuals => instance.visuals;
		public static WorldTerraforming Terraforming => instance.terraforming;

		public int size;
		public string worldName;
		public string creationSavegameBuild;
		public bool isLoadedFromSavegame;
		public GeneralLocalizations localizations;

		public System.Random deterministicRandom;

		public WorldHeight height { get; private set; }
		public WorldBiomes biomes { get; private set; }
		public WorldWater water { get; private set; }
		public WorldBlock block { get; private set; }
		public WorldVisuals visuals { get; private set; }
		public WorldTerraforming terraforming { get; private set; }

		/// <summary>
		/// True once FinishInitialization has told every listener that the world is ready.
		/// </summary>
		public bool isWorldReady { get; private set; }

		/// <summary>
		/// Result of the last generation or load: null before one ran, else the first failure or success.
		/// </summary>
		public WGResult generationResult { get; internal set; }

		public static Vector3 Pos(int tile)
		{
			return Tile.GetPosition(tile);
		}

		public static Vector3 Pos(int x, int y)
		{
			return Tile.GetPosition(Tile.GetIndex(x, y));
		}

		/// <summary>
		/// True for a side length the world can be built with: a positive multiple of REGION_SIZE.
		/// </summary>
		public static bool IsValidSize(int size)
		{
			return size > 0 && size % REGION_SIZE == 0;
		}

		/// <summary>
		/// Creates empty tile data for the current size and tells every IWorldPreparedListener.
		/// </summary>
		public void PrepareWorld()
		{
			isWorldReady = false;
			generationResult = null;
			if (!IsValidSize(size))
			{
				generationResult = WGResult.Fail($"Invalid world size {size}: it must be a positive multiple of {REGION_SIZE}.");
				Debug.LogError(generationResult.message);
				return;
			}

			Size = size;
			SizeIndex = size * size;
			Tile.Initialize(size);

			height = new WorldHeight(size);
			biomes = new WorldBiomes(size);
			water = new WorldWater(size, height);
			block = new WorldBlock(size);
			visuals = new WorldVisuals(size);
			terraforming = new WorldTerraforming(this);
			PrepareResourceNodes();
			UpdateAllTiles(WorldUpdateMask.ALL_NOVISUALS, false);

			foreach (IWorldPreparedListener listener in FindListeners<IWorldPreparedListener>())
			{
				listener.OnWorldPrepared(isLoadedFromSavegame);
			}
		}

		/// <summary>
		/// Runs every operation of the composition in order on a fresh random generator seeded
		/// with seed, yielding before each one. Stops at the first operation that fails.
		/// </summary>
		public IEnumerator<WorldLoadState> Generate(WGUserSpecification userSpecification, int seed)
		{
			if (generationResult != null && !generationResult.successful)
			{
				yield break;
			}

			deterministicRandom = new System.Random(seed);
			// Operations that draw from the engine's random get the same draws for the same seed too.
			UnityEngine.Random.InitState(seed);
			WGComposition composition = userSpecification.composition ? userSpecification.composition : CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.standardComposition;
			if (!composition)
			{
				generationResult = WGResult.Fail("No world generation composition was given.");
				Debug.LogError(generationResult.message);
				yield break;
			}

			var blackboard = new WGBlackboard();
			int count = composition.operations.Count;
			for (int i = 0; i < count; i++)
			{
				WGOperation operation = Instantiate(composition.operations[i]);
				yield return new WorldLoadState(composition.operations[i].name, i / (float) count);

				WGResult result = RunOperation(operation, userSpecification, blackboard);
				Destroy(operation);
				if (!result.successful)
				{
					generationResult = result;
					Debug.LogError($"World generation failed in {composition.operations[i].name}: {result.message}");
					yield break;
				}
			}

			generationResult = WGResult.Success();
			yield return new WorldLoadState(string.Empty, 1f);
		}

		private WGResult RunOperation(WGOperation operation, WGUserSpecification userSpecification, WGBlackboard blackboard)
		{
			try
			{
				userSpecification.ApplyOverrides(operation);
				operation.Initialize(this);
				operation.OnExecuting(blackboard);
				WGResult result = operation.Execute(blackboard);
				operation.OnExecuted(blackboard);
				// Later operations read water and blocks, so they follow every change of the terrain;
				// water that the operation set itself is kept.
				if (height.changed)
				{
					if (!water.TakeAssigned())
					{
						water.UpdateFromHeight(height);
					}

					UpdateAllTiles(WorldUpdateMask.ALL_NOVISUALS, false);
				}

				return result;
			}
			catch (Exception e)
			{
				// Work that ran on worker threads reports its failure wrapped.
				Exception cause = e is AggregateException aggregate ? aggregate.Flatten().InnerException : e;
				Debug.LogException(cause);
				return WGResult.Fail(cause.Message);
			}
		}

		/// <summary>
		/// Rebuilds the terrain data of the world chunk by chunk, one chunk row per step.
		/// </summary>
		public IEnumerator<WorldLoadState> GenerateMeshes()
		{
			if (generationResult != null && !generationResult.successful)
			{
				yield break;
			}

			int rows = (Size + REGION_SIZE - 1) / REGION_SIZE;
			for (int row = 0; row < rows; row++)
			{
				yield return new WorldLoadState(string.Empty, row / (float) rows);
				int endY = Mathf.Min(Size, (row + 1) * REGION_SIZE);
				for (int y = row * REGION_SIZE; y < endY; y++)
				{
					for (int x = 0; x < Size; x++)
					{
						UpdateTileData(Tile.GetIndex(x, y), WorldUpdateMask.ALL);
					}
				}
			}

			height.changed = false;
		}

		/// <summary>
		/// Marks the world ready, then tells every IWorldReadyListener, every ILateWorldReadyListener
		/// and the WorldReadyEvent receivers. A failed generation never becomes ready.
		/// </summary>
		public IEnumerator<WorldLoadState> FinishInitialization()
		{
			if (generationResult != null && !generationResult.successful)
			{
				Debug.LogError("The world is not ready: " + generationResult.message);
				// The loading screen shows the reason for a frame, then the player is back in the main
				// menu, whose dialog tells it.
				string reason = generationResult.message;
				yield return new WorldLoadState(reason, 1f);
				CachedManagerBehaviour<MainMenu>.instance.ReturnToMainMenuImmediately(menu => menu.dialog.Open(localizations.ui.couldNotStartGame, reason, localizations.ui.ok));
				yield break;
			}

			yield return new WorldLoadState(string.Empty, 0f);
			isWorldReady = true;

			foreach (IWorldReadyListener listener in FindListeners<IWorldReadyListener>())
			{
				listener.OnWorldBecameReady(isLoadedFromSavegame);
			}

			yield return new WorldLoadState(string.Empty, 0.5f);

			foreach (ILateWorldReadyListener listener in FindListeners<ILateWorldReadyListener>())
			{
				listener.OnLateWorldBecameReady(isLoadedFromSavegame);
			}

			DispatchWorldReadyEvent();

			yield return new WorldLoadState(string.Empty, 1f);
		}

		/// <summary>
		/// Recomputes the masked data of every tile; with notify, TileUpdateEvent is sent for each.
		/// </summary>
		public void UpdateAllTiles(WorldUpdateMask mask, bool notify)
		{
			for (int tile = 0; tile < SizeIndex; tile++)
			{
				UpdateTileData(tile, mask);
			}

			if ((mask & WorldUpdateMask.TERRAIN) != 0)
			{
				height.changed = false;
			}

			if (notify && ManagerBehaviour<EventDispatcher>.instance)
			{
				for (int tile = 0; tile < SizeIndex; tile++)
				{
					ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new TileUpdateEvent(tile, mask));
				}
			}
		}

		/// <summary>
		/// Recomputes the masked data of one tile and sends TileUpdateEvent.
		/// </summary>
		public void UpdateTile(int tile, WorldUpdateMask mask)
		{
			UpdateTileData(tile, mask);
			if (ManagerBehaviour<EventDispatcher>.instance)
			{
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new TileUpdateEvent(tile, mask));
			}
		}

		private void UpdateTileData(int tile, WorldUpdateMask mask)
		{
			if ((mask & WorldUpdateMask.TERRAIN) != 0)
			{
				block.UpdateTerrainTile(tile, height, water);
			}
		}

		/// <summary>
		/// Creates the world's resource node slots for the current size.
		/// </summary>
		partial void PrepareResourceNodes();

		partial void DispatchWorldReadyEvent();

		private static List<T> FindListeners<T>()
		{
			var listeners = new List<T>();
			foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
			{
				if (behaviour is T listener)
				{
					listeners.Add(listener);
				}
			}

			return listeners;
		}
	}
}
