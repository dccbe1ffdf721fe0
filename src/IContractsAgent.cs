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

		void AcceptContract(Contract contract);

		void TransferContract(Contract contract);
	}
}
