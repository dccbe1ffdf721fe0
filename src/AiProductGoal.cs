namespace BelnoTor
{
	/// <summary>
	/// A product an AI player sets out to make and deliver to one buyer's building.
	/// </summary>
	[SavegameSpecialSerialized]
	public class AiProductGoal
	{
		[SavegameSerialized(isGameDataEntity = true)]
		private ProductDefinition _product;
		[SavegameSerialized]
		private BuildingLogistics _destination;
		[SavegameSerialized]
		private bool _canBePutOnHold;

		public AiProductGoal()
		{
		}

		public AiProductGoal(ProductDefinition product, BuildingLogistics destination, bool canBePutOnHold)
		{
			_product = product;
			_destination = destination;
			_canBePutOnHold = canBePutOnHold;
		}

		public ProductDefinition product => _product;

		public BuildingLogistics destination => _destination;

		public bool canBePutOnHold => _canBePutOnHold;

		/// <summary>
		/// How many of the product the buyer took from the player a day over the last month.
		/// </summary>
		public float GetDailyNeed(AiPlayer player)
		{
			Shop shop = _destination.GetComponent<Shop>();
			if (shop == null)
			{
				return 0f;
			}
			return (float) shop.GetSoldCount(player, _product, GamePeriod.month) / GamePeriod.month.CountDays();
		}
	}
}
