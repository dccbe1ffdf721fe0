using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Pollution of each tile of the world, from 0 to 1. At the end of each day every tile's
	/// pollution fades by the parameters' globalCleanRemovalRate, then every working pollution
	/// source adds its amount to the tiles within its range, less with distance as the difficulty's
	/// falloff sets, and scaled by the difficulty's intensity. An actor one of whose buildings has
	/// fallen to its critical efficiency by pollution hears of it (PollutionEfficiencyCriticalEvent).
	/// </summary>
	public class PollutionManager : ManagerBehaviour<PollutionManager>
	{
		/// <summary>
		/// Which tiles a pollution effect reaches.
		/// </summary>
		public enum Terrain
		{
			ALL,
			GROUND,
			WATER
		}

		public ComputePollutionStrategyParameters parameters;

		private float[] _pollution = new float[0];

		private readonly List<PollutionSource> _sources = new List<PollutionSource>();

		/// <summary>
		/// Pollution at the tile; the grid follows the size of the world.
		/// </summary>
		public float GetPollution(int tile)
		{
			if (_pollution.Length != World.Size * World.Size)
			{
				_pollution = new float[World.Size * World.Size];
			}
			return _pollution[tile];
		}

		/// <summary>
		/// Lowers the tile's pollution by the amount, not below zero.
		/// </summary>
		public void Clean(int tile, float amount)
		{
			_pollution[tile] = Mathf.Max(0f, GetPollution(tile) - amount);
		}

		public void AddSource(PollutionSource source)
		{
			_sources.Add(source);
		}

		public void RemoveSource(PollutionSource source)
		{
			_sources.Remove(source);
		}

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		private void OnDayEnd(GameDate today)
		{
			DifficultyParameters difficulty = ManagerBehaviour<GameParametersManager>.instance.difficulty;
			GetPollution(0);
			for (int tile = 0; tile < _pollution.Length; tile++)
			{
				Clean(tile, parameters.globalCleanRemovalRate);
			}
			foreach (PollutionSource source in _sources)
			{
				int origin = source.building.tile;
				if (!source.building.IsStateFlagSet(BuildingStateFlags.IsWorking))
				{
					continue;
				}
				Tile.GetCoordinates(origin, out int x, out int y);
				foreach (int tile in TerrainHelper.GetTilesInRadius(x, y, source.range))
				{
					float distance = Mathf.Sqrt(Tile.DistanceSq(origin, tile));
					_pollution[tile] = Mathf.Min(1f, GetPollution(tile) + source.amount * difficulty.pollutionIntensity / (1f + difficulty.pollutionFalloff * distance));
				}
			}
			foreach (IActor actor in ManagerBehaviour<ActorManager>.instance.actors)
			{
				if (actor.buildings.affectedByPollution.Exists(effect => effect.critical))
				{
					ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new PollutionEfficiencyCriticalEvent(actor));
				}
			}
		}
	}
}
