using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A settlement shop: takes in the products it sells while its storage has room, and keeps a
	/// record of each sale by seller, product, count and money.
	/// </summary>
	[SavegameEntityComponent]
	public class Shop : BuildingBehaviour
	{
		[SavegameSpecialSerialized]
		private class Sale
		{
			[SavegameSerialized]
			public GameDate date;
			[SavegameSerialized]
			public IActor seller;
			[SavegameSerialized(isGameDataEntity = true)]
			public ProductDefinition product;
			[SavegameSerialized]
			public int count;
			[SavegameSerialized]
			public int money;
		}

		[GameDataObjectProperty(typeof(ProductDefinition), null)]
		public List<ProductDefinition> sold = new List<ProductDefinition>();

		[SavegameSerialized]
		private List<Sale> _sales = new List<Sale>();

		/// <summary>
		/// Dated today.
		/// </summary>
		public void RecordSale(IActor seller, ProductDefinition product, int count, int money)
		{
			_sales.Add(new Sale
			{
				date = ManagerBehaviour<TimeManager>.instance.today,
				seller = seller,
				product = product,
				count = count,
				money = money
			});
		}

		/// <summary>
		/// How many of the product the shop still takes: its free storage space for a product it
		/// sells, else zero. The same for every seller.
		/// </summary>
		public int GetDemand(ProductDefinition product, IActor actor)
		{
			if (!sold.Contains(product))
			{
				return 0;
			}
			return storage.FreeSpace(product);
		}

		public int GetSoldCount(IActor actor, ProductDefinition product, GamePeriod period)
		{
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;
			return GetSoldCount(actor, product, today - period, today);
		}

		public int GetSoldCount(ProductDefinition product, GamePeriod period)
		{
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;
			return GetSoldCount(product, today - period, today);
		}

		public int GetSoldCount(IActor actor, ProductDefinition product, GameDate from, GameDate to)
		{
			return Sum(actor, product, from, to, false);
		}

		public int GetSoldCount(ProductDefinition product, GameDate from, GameDate to)
		{
			return Sum(null, product, from, to, false);
		}

		public int GetSalesFigures(IActor actor, ProductDefinition product, GameDate from, GameDate to)
		{
			return Sum(actor, product, from, to, true);
		}

		/// <summary>
		/// Both ends of the range are included; a null actor counts every seller.
		/// </summary>
		private int Sum(IActor actor, ProductDefinition product, GameDate from, GameDate to, bool money)
		{
			int sum = 0;
			foreach (Sale sale in _sales)
			{
				if (sale.product == product && (actor == null || Equals(sale.seller, actor)) && !(sale.date < from) && !(to < sale.date))
				{
					sum += money ? sale.money : sale.count;
				}
			}
			return sum;
		}
	}
}
