namespace BelnoTor
{
	/// <summary>
	/// The delivery contract a settlement currently offers.
	/// </summary>
	public interface ISettlementContractsManager
	{
		bool hasContract { get; }

		Contract currentContract { get; }

		Contract AcceptContract();

		void RejectContract();

		/// <summary>
		/// Offers the settlement's next contract; false when none could be offered.
		/// </summary>
		bool OfferNewContract(OfferContractOptions options);

		/// <summary>
		/// Offers a new contract for the given product; false when none could be offered.
		/// </summary>
		bool OfferNewContract(ProductDefinition product);
	}
}
