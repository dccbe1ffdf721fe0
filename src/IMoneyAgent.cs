namespace BelnoTor
{
	/// <summary>
	/// An actor's account in the MoneyManager: it receives every bill it takes part in.
	/// </summary>
	public interface IMoneyAgent
	{
		IActor actor { get; }

		/// <summary>
		/// Such an agent is never charged nor credited and can always pay.
		/// </summary>
		bool infiniteMoney { get; }

		bool keepsHistoricalData { get; }

		void HandleBill(MoneyBill bill);

		bool CanPay(double amount);

		bool CanPayWithoutGoingNegative(double amount);

		/// <summary>
		/// Income between the two dates, both included, of one bill category or of all when null.
		/// </summary>
		double GetIncome(GameDate from, GameDate to, MoneyBillCategory category = null);

		double GetExpenses(GameDate from, GameDate to, MoneyBillCategory category = null);

		/// <summary>
		/// Income minus expenses between the two days, both included.
		/// </summary>
		double GetProfit(GameDate from, GameDate to);
	}
}
