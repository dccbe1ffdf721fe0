namespace BelnoTor
{
	/// <summary>
	/// Shows one contract: what it asks for, what delivering it pays and what failing it costs.
	/// </summary>
	public class ContractUIView
	{
		public Contract contract { get; private set; }

		public ContractResultUIView reward { get; } = new ContractResultUIView();

		public ContractResultUIView penalty { get; } = new ContractResultUIView();

		/// <summary>
		/// A delivery contract pays its price for every unit; other contracts show no money.
		/// </summary>
		public void SetContract(Contract contract)
		{
			this.contract = contract;
			DeliveryContract deliveryContract = contract as DeliveryContract;
			reward.money = deliveryContract != null ? deliveryContract.price * contract.amount : 0f;
			penalty.money = deliveryContract?.penalty ?? 0f;
		}
	}
}
