using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Product amounts by day, summed over date ranges.
	/// </summary>
	[SavegameSpecialSerialized]
	public class ProductInfoCollection
	{
		[SavegameSpecialSerialized]
		public class Entry
		{
			[SavegameSerialized(isGameDataEntity = true)] public ProductDefinition product;
			[SavegameSerialized] public int amount;
			[SavegameSerialized] public GameDate date;
		}

		[SavegameSerialized] private List<Entry> _entries = new List<Entry>();
		private Dictionary<ProductDefinition, List<Entry>> _byProduct = new Dictionary<ProductDefinition, List<Entry>>();

		public void Add(ProductDefinition product, int amount, GameDate date)
		{
			var entry = new Entry {product = product, amount = amount, date = date};
			_entries.Add(entry);
			GetEntries(product).Add(entry);
		}

		/// <summary>
		/// The sum of the product's amounts from one date to another, both days included.
		/// </summary>
		public int GetProductInfo(ProductDefinition product, GameDate from, GameDate to)
		{
			List<Entry> entries;
			if (!_byProduct.TryGetValue(product, out entries))
			{
				return 0;
			}

			int sum = 0;
			foreach (Entry entry in entries)
			{
				if (entry.date >= from && entry.date <= to)
				{
					sum += entry.amount;
				}
			}

			return sum;
		}

		/// <summary>
		/// Drops the amounts from one date to another, both days included.
		/// </summary>
		public void Remove(GameDate from, GameDate to)
		{
			_entries.RemoveAll(entry => entry.date >= from && entry.date <= to);
			AfterSavegameLoad();
		}

		/// <summary>
		/// Rebuilds the lookup by product from the saved entries.
		/// </summary>
		public void AfterSavegameLoad()
		{
			_byProduct.Clear();
			foreach (Entry entry in _entries)
			{
				GetEntries(entry.product).Add(entry);
			}
		}

		private List<Entry> GetEntries(ProductDefinition product)
		{
			List<Entry> entries;
			if (!_byProduct.TryGetValue(product, out entries))
			{
				entries = new List<Entry>();
				_byProduct.Add(product, entries);
			}

			return entries;
		}
	}
}
