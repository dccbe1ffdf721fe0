using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The contracts an actor accepted. Products it puts into a contract's target fill the contract;
	/// a completed one is paid by its issuer, and a delivery contract still open at its due date costs
	/// its penalty and ends.
	/// </summary>
	[SavegameEntityComponent]
	public class ContractsAgent : ActorComponent, IContractsAgent
	{
		public int maxActiveContracts = 3;

		[SavegameSerialized]
		private List<Contract> _contracts = new List<Contract>();

		public bool canAcceptContracts => _contracts.Count < maxActiveContracts;

		public IReadOnlyList<Contract> activeContracts => _contracts;

		public bool HasContract(ProductDefinition product)
		{
			return _contracts.Exists(contract => contract.active && contract.product == product);
		}

		public void AcceptContract(Contract contract)
		{
			if (contract != null && !_contracts.Contains(contract))
			{
				_contracts.Add(contract);
			}
		}

		/// <summary>
		/// Takes the contract over from whichever actor held it.
		/// </summary>
		public void TransferContract(Contract contract)
		{
			foreach (IActor other in ManagerBehaviour<ActorManager>.instance.actors)
			{
				(other.contracts as ContractsAgent)?._contracts.Remove(contract);
			}
			AcceptContract(contract);
		}

		/// <summary>
		/// Counts products this actor put into the target toward its open contracts for them, oldest
		/// first; returns how many they took.
		/// </summary>
		public int Deliver(ContractsTarget target, ProductDefinition product, int amount)
		{
			int taken = 0;
			foreach (Contract contract in _contracts.ToArray())
			{
				if (taken == amount || !contract.active || contract.target != target || contract.product != product)
				{
					continue;
				}
				int before = contract.delivered;
				contract.Deliver(amount - taken);
				taken += contract.delivered - before;
				if (contract.completed)
				{
					Complete(contract);
				}
			}
			return taken;
		}

		private void Complete(Contract contract)
		{
			_contracts.Remove(contract);
			MoneyManager moneyManager = ManagerBehaviour<MoneyManager>.instance;
			moneyManager.EasyMoneySend(contract.issuer.money, actor.money, GetPayout(contract), moneyManager.contracts, contract.target.transform.position);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new ContractCompletedEvent(contract, actor));
			(contract.issuer as SettlementBase)?.advancement?.UpdateContracts();
		}

		/// <summary>
		/// A delivery contract pays its price for every unit; an advancement contract pays the
		/// product's price with its markup.
		/// </summary>
		private double GetPayout(Contract contract)
		{
			if (contract is DeliveryContract delivery)
			{
				return delivery.price * contract.amount;
			}
			float markup = contract is AdvancementContract advancement ? advancement.payoutPriceMarkup : 0f;
			return ManagerBehaviour<GlobalMarket>.instance.GetFinalPrice(contract.product, actor) * (1f + markup) * contract.amount;
		}

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		/// <summary>
		/// Drops deprecated contracts; a delivery contract that reached its due date undelivered
		/// costs its penalty, paid to the issuer.
		/// </summary>
		private void OnDayEnd(GameDate date)
		{
			foreach (Contract contract in _contracts.ToArray())
			{
				if (contract is DeliveryContract delivery && contract.active && delivery.remainingDays == 0)
				{
					MoneyManager moneyManager = ManagerBehaviour<MoneyManager>.instance;
					moneyManager.EasyMoneySend(actor.money, contract.issuer.money, delivery.penalty, moneyManager.contracts);
					contract.Deprecate();
				}
				if (contract.deprecated)
				{
					_contracts.Remove(contract);
				}
			}
		}
	}
}
