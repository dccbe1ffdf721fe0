/*
 * Scatters resource nodes over the world using the world's deterministic random generator, reading
 * each tile's biome. Biomes with an item list place a resource when the roll falls below the
 * list's total chance. Other biomes first pass a defaultChance roll and then pick from the default
 * list by weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Populate Biomes")]
	public class PopulateBiomesWGOperation : WGOperation
	{
		public List<BiomeItems> biomeItems;
		public BiomeItems defaultBiomeItems;

		[Range(0, 1)]
		public float defaultChance = .2f;

		public override WGResult Execute(WGBlackboard blackboard)
		{
			Dictionary<Biome, BiomeItems> biomeItemsDict = new Dictionary<Biome, BiomeItems>();

			foreach (BiomeItems items in biomeItems)
			{
				biomeItemsDict[items.biome] = items;
			}

			System.Random deterministicRandom = world.deterministicRandom;
			for (int i = 0; i < World.SizeIndex; i++)
			{
				Biome biome = world.biomes.biomes[i];
				if (!biomeItemsDict.TryGetValue(biome, out BiomeItems items))
				{
					if (deterministicRandom.NextDouble() > defaultChance)
					{
						continue;
					}

					// Weighted pick: a roll in [0, total) is reduced by each chance until it
					// reaches zero or below. For example, with chances 0.2 and 0.3 and a roll of
					// 0.35, it becomes 0.15 and then -0.15, so the second resource is chosen.
					float defaultRoll = (float)deterministicRandom.NextDouble() * defaultBiomeItems.totalResourceFrequency;
					foreach (ResourceFrequency frequency in defaultBiomeItems.resources)
					{
						defaultRoll -= frequency.chance;
						if (Mathf.Approximately(defaultRoll, 0.0f) || defaultRoll < 0.0f)
						{
							ResourceNode.Create(frequency.resource, i);
							break;
						}
					}

					continue;
				}

				double roll = deterministicRandom.NextDouble();
				if (!(roll < items.totalResourceFrequency))
				{
					continue;
				}

				// Chances are added to the roll until it exceeds the total. With 0.2 and 0.3
				// (total 0.5), a roll of 0.35 gives 0.55 and picks the first, while 0.25 gives
				// 0.45 and then 0.75 and picks the second. Each resource still gets a band equal
				// to its chance.
				foreach (ResourceFrequency frequency in items.resources)
				{
					roll += frequency.chance;
					if (!(roll > items.totalResourceFrequency))
					{
						continue;
					}

					ResourceNode.Create(frequency.resource, i);
					break;
				}
			}

			return WGResult.Success();
		}

		[Serializable]
		public class BiomeItems
		{
			public Biome biome;
			public List<ResourceFrequency> resources;

			/// <summary>
			/// Negative infinity marks the total as not yet computed. The sum is cached on first
			/// read, so later edits to resources are not reflected.
			/// </summary>
			private float _totalResourceFrequency = Single.NegativeInfinity;

			public float totalResourceFrequency
			{
				get
				{
					if (_totalResourceFrequency < 0.0f)
					{
						_totalResourceFrequency = resources.Sum(x => x.chance);
					}

					return _totalResourceFrequency;
				}
			}
		}

		[Serializable]
		public struct ResourceFrequency
		{
			[GameDataObjectProperty(typeof(ResourceNode))]
			public ResourceNode resource;

			[Range(0, 1)]
			public float chance;
		}
	}
}
