namespace BelnoTor
{
	/// <summary>
	/// A contract a settlement offers to reach its next tier; it pays its product's price with a
	/// markup.
	/// </summary>
	[SavegameSpecialSerialized]
	public class AdvancementContract : Contract
	{
		[SavegameSerialized]
		private float _payoutPriceMarkup;

		public float payoutPriceMarkup => _payoutPriceMarkup;

		public AdvancementContract() { }

		public AdvancementContract(IActor issuer, int amount, ContractsTarget target, ProductDefinition product, float payoutPriceMarkup)
			: base(issuer, amount, target, product)
		{
			_payoutPriceMarkup = payoutPriceMarkup;
		}
	}
}
