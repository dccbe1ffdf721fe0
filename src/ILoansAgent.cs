using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's loans: taking, paying monthly and repaying them.
	/// </summary>
	public interface ILoansAgent
	{
		List<Loan> loans { get; }

		void AddLoan(IActor grantingActor, LoanInfo info, float amount, float interest, int duration, StaticWorldEventData e = null);

		bool CanRepay(Loan loan);

		void RepayLoan(Loan loan);

		bool CanTakeNewLoan(LoanType loanType);

		bool CanTakeLoanFromSettlement(SettlementBase settlement);
	}
}
