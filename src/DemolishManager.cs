/*
 * Gathers demolishable objects on given tiles by asking each registered provider in turn, and
 * allows demolition only when every registered validator agrees. Network and resource-node
 * providers are added in Awake, and others come in through RegisterProvider and RegisterValidator.
 * Results are written into a caller-supplied list or a pooled one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class DemolishManager : ManagerBehaviour<DemolishManager>
	{
		private List<IDemolishableProvider> providers = new List<IDemolishableProvider>();
		private List<IDemolishValidator> validators = new List<IDemolishValidator>();

		/// <summary>
		/// Networks and resource nodes are demolishable beside the buildings, which their manager
		/// registers.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			RegisterProvider(new NetworkDemolishableProvider());
			RegisterProvider(new ResourceNodeDemolishableProvider());
		}

		/// <summary>
		/// One pooled set is passed to each per-tile query, so providers can see what earlier tiles
		/// already produced. The set goes back to the pool before the list is returned.
		/// </summary>
		public List<IDemolishable> GetDemolishables(IActor actor, List<int> tiles, List<IDemolishable> preAlloc = null)
		{
			var set = HashSetPool<IDemolishable>.Get();
			ListPool<IDemolishable>.GetIfNull(ref preAlloc);

			for (int i = 0; i < tiles.Count; i++)
			{
				GetDemolishables(actor, tiles[i], preAlloc, set);
			}

			HashSetPool<IDemolishable>.Return(set);
			return preAlloc;
		}

		public List<IDemolishable> GetDemolishables(IActor actor, int tile, List<IDemolishable> preAlloc = null, HashSet<IDemolishable> lookup = null)
		{
			ListPool<IDemolishable>.GetIfNull(ref preAlloc);

			for (int i = 0; i < providers.Count; i++)
			{
				providers[i].GetDemolishables(actor, tile, preAlloc, lookup);
			}

			return preAlloc;
		}

		/// <summary>
		/// Stops at the first validator that rejects. With no validators registered, demolition is
		/// allowed.
		/// </summary>
		public bool AllowDemolish()
		{
			foreach (IDemolishValidator validator in validators)
			{
				if (!validator.Validate())
				{
					return false;
				}
			}

			return true;
		}

		public void RegisterProvider(IDemolishableProvider provider)
		{
			providers.Add(provider);
		}

		public void RegisterValidator(IDemolishValidator validator)
		{
			validators.Add(validator);
		}
	}
}
