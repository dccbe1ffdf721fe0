using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's purse. Its balance is kept by the money manager; a bill moves the money when the
	/// receiver handles it, and both sides keep it in their history when they keep one.
	/// </summary>
	[SavegameEntityComponent]
	public class MoneyAgent : ActorComponent, IMoneyAgent
	{
		/// <summary>
		/// The state's treasury never runs out.
		/// </summary>
		public bool unlimited;
		public bool keepsHistory = true;
		/// <summary>
		/// The money the actor starts a new game with.
		/// </summary>
		public double startBalance;

		[SavegameSerialized]
		private List<MoneyBill> _bills = new List<MoneyBill>();

		public bool keepsHistoricalData => keepsHistory;

		/// <summary>
		/// A game with infinite money gives it to the players.
		/// </summary>
		public bool infiniteMoney => unlimited || actor is IPlayer && ManagerBehaviour<GameParametersManager>.instance.difficulty.infiniteMoney;

		private double balance => ManagerBehaviour<MoneyManager>.instance.GetBalance(this);

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			ManagerBehaviour<MoneyManager>.instance.RegisterAgent(this, startBalance);
		}

		public void HandleBill(MoneyBill bill)
		{
			if (bill.receiver == this)
			{
				ManagerBehaviour<MoneyManager>.instance.Transfer(bill.sender, bill.receiver, bill.amount);
			}

			if (keepsHistory)
			{
				_bills.Add(bill);
			}
		}

		public bool CanPay(double amount)
		{
			return infiniteMoney || balance >= amount;
		}

		public bool CanPayWithoutGoingNegative(double amount)
		{
			return infiniteMoney || balance - amount >= 0;
		}

		/// <summary>
		/// Money received from one day to another, both included; all categories when none is given.
		/// </summary>
		public double GetIncome(GameDate from, GameDate to, MoneyBillCategory category = null)
		{
			return Sum(from, to, category, true);
		}

		public double GetExpenses(GameDate from, GameDate to, MoneyBillCategory category = null)
		{
			return Sum(from, to, category, false);
		}

		public double GetProfit(GameDate from, GameDate to)
		{
			return GetIncome(from, to) - GetExpenses(from, to);
		}

		private double Sum(GameDate from, GameDate to, MoneyBillCategory category, bool income)
		{
			double sum = 0;
			foreach (MoneyBill bill in _bills)
			{
				if ((income ? bill.receiver : bill.sender) != this || bill.date < from || bill.date > to)
				{
					continue;
				}

				if (category == null || bill.category == category)
				{
					sum += bill.amount;
				}
			}

			return sum;
		}
	}
}
