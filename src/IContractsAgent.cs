using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's side of contracts: the ones it accepted and still has to deliver.
	/// </summary>
	public interface IContractsAgent
	{
		bool canAcceptContracts { get; }

		IReadOnlyList<Contract> activeContracts { get; }

		/// <summary>
		/// Whether an active contract asks for the product.
		/// </summary>
		bool HasContract(ProductDefinition product);

		void AcceptContract(Contract contract);

		void TransferContract(Contract contract);
	}
}
