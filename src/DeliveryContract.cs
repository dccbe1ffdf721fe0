namespace BelnoTor
{
	/// <summary>
	/// A contract to deliver products by a due date for a price per unit; priceChange is the price's
	/// share of the market price (1.5 pays 150% of it), penalty the money owed when it is not delivered.
	/// </summary>
	[SavegameSpecialSerialized]
	public class DeliveryContract : Contract
	{
		[SavegameSerialized]
		private float _price;

		[SavegameSerialized]
		private float _priceChange;

		[SavegameSerialized]
		private GameDate _dueDate;

		[SavegameSerialized]
		private float _penalty;

		public float price => _price;

		public float priceChange => _priceChange;

		public float penalty => _penalty;

		/// <summary>
		/// Days left until the due date; 0 once it has passed.
		/// </summary>
		public int remainingDays => UnityEngine.Mathf.Max(0, _dueDate.CountDays() - ManagerBehaviour<TimeManager>.instance.today.CountDays());

		public DeliveryContract() { }

		public DeliveryContract(IActor issuer, int amount, ContractsTarget target, ProductDefinition product, float price, float priceChange, GameDate dueDate, float penalty)
			: base(issuer, amount, target, product)
		{
			_price = price;
			_priceChange = priceChange;
			_dueDate = dueDate;
			_penalty = penalty;
		}

		public override string ToString()
		{
			return $"{amount} {product.productName}";
		}
	}
}
