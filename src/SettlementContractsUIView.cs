/*
 * Shows the building's settlement contract and lets the local player accept or reject it. One
 * ContractUIView is created lazily and reused, and the reward and penalty views are read from it.
 */
using UnityEngine;

namespace BelnoTor
{
	public class SettlementContractsUIView : BuildingPanelModuleViewModel
	{
		private ContractUIView _currentContractView;

		public SettlementBase settlement => building?.settlement;

		public bool hasContract => contracts?.currentContract?.active ?? false;

		public ContractResultUIView rewardUIView => currentContractView?.reward;

		public ContractResultUIView penaltyUIView => currentContractView?.penalty;

		private ISettlementContractsManager contracts => settlement?.contracts;

		public bool canAcceptContract => Player.localPlayer.Get<IContractsAgent>().canAcceptContracts;

		public ContractUIView currentContractView
		{
			get
			{
				if (contracts == null)
				{
					return null;
				}
				if (_currentContractView == null)
				{
					_currentContractView = new ContractUIView();
				}
				// The contract is bound whenever the settlement's current contract differs from the
				// one already set.
				if (hasContract && _currentContractView.contract != contracts.currentContract)
				{
					_currentContractView.SetContract(contracts.currentContract);
				}
				return _currentContractView;
			}
		}

		public void AcceptContract()
		{
			IContractsAgent contractsAgent = Player.localPlayer.Get<IContractsAgent>();
			// The contract is taken from the settlement first and then handed to the player's
			// agent; nothing happens if the agent cannot accept contracts.
			if (contractsAgent.canAcceptContracts)
			{
				Contract contract = settlement.contracts.AcceptContract();
				contractsAgent.AcceptContract(contract);
			}
		}

		/// <summary>
		/// Rejection does not check canAcceptContracts.
		/// </summary>
		public void RejectContract()
		{
			settlement.contracts.RejectContract();
		}
	}
}
