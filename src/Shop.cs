using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A settlement shop: takes in the products it sells while its storage has room, buys what a
	/// seller puts into its storage, and keeps a record of each sale by seller, product, count and
	/// money.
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
		/// sells, times the seller's demand modifier of the product in the shop's region, else zero.
		/// </summary>
		public int GetDemand(ProductDefinition product, IActor actor)
		{
			if (!sold.Contains(product))
			{
				return 0;
			}
			return Mathf.RoundToInt(storage.FreeSpace(product) * (actor?.modifiers.GetProductDemandModifier(product, building.region) ?? 1f));
		}

		/// <summary>
		/// Added to the price factor (see SellingCondition and OnStoragePut): the share of the
		/// product's slots that is still in demand, less one, so an empty storage adds nothing and a
		/// full one takes the whole price.
		/// </summary>
		public float GetShopModifier(ProductDefinition product, IActor actor)
		{
			return GetShopModifier(product, GetDemand(product, actor));
		}

		private float GetShopModifier(ProductDefinition product, int demand)
		{
			int slots = storage.GetSlots(product);
			return slots > 0 ? (float) demand / slots - 1f : -1f;
		}

		private void Awake()
		{
			storage.onPut += OnStoragePut;
		}

		private void OnDestroy()
		{
			storage.onPut -= OnStoragePut;
		}

		/// <summary>
		/// A put by a seller is a sale: the owner pays the market price times
		/// (1 + market modifier + shop modifier) times the seller's price modifier per unit, and
		/// the sale is recorded and announced. The shop modifier is the one of the demand before
		/// the put, so goods that fill an empty shop sell at the full price. Puts without an actor
		/// buy nothing.
		/// </summary>
		private void OnStoragePut(ProductDefinition product, int amount, IActor seller)
		{
			if (seller == null)
			{
				return;
			}
			int demandBefore = sold.Contains(product) ? Mathf.Min(storage.GetSlots(product), GetDemand(product, seller) + amount) : 0;
			float factor = (1f + ManagerBehaviour<GlobalMarket>.instance.GetPricingInfo(product).modifier + GetShopModifier(product, demandBefore)) * seller.modifiers.GetProductPriceModifier(product, null);
			int money = Mathf.RoundToInt(ManagerBehaviour<GlobalMarket>.instance.GetFinalPrice(product, seller) * factor * amount);
			MoneyManager moneyManager = ManagerBehaviour<MoneyManager>.instance;
			moneyManager.EasyMoneySend(building.GetOwner().money, seller.money, money, moneyManager.productTradeCategory, transform.position, 0f);
			RecordSale(seller, product, amount, money);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new GameActionPerformedEvent(new ProductSoldGameAction(seller, product, this), seller));
			if (seller == Player.localPlayer)
			{
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new PlayersProductSoldByShopEvent(product, amount, money));
			}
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
