/*
 * Holds an actor's loans up to maxLoans. It pays out new loans, makes each loan's payment at every
 * month start and drops finished loans, and handles early repayment. On a fresh world it grants a
 * starter loan sized by the difficulty setting. On a loaded world it only restores the loans'
 * references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    [SavegameEntityComponent]
    public class LoansAgent : ActorComponent, ILoansAgent
    {
        public int maxLoans => _maxLoans;

        public List<Loan> loans => _loans;

        /// <summary>
        /// Raised only for early repayment, before the loan is removed; loans finished by monthly
        /// payments do not raise it.
        /// </summary>
        public event Action<Loan> loanRepaid;

        [SerializeField]
        private int _maxLoans = 3;

        [GameDataObjectProperty(typeof(LoanInfo))]
        public LoanInfo starterLoan;

        [GameDataObjectProperty(typeof(MoneyBillCategory))]
        public MoneyBillCategory starterLoanBillCategory;

        [FormerlySerializedAs("_loansTakenRepayedBillCategory")]
        [GameDataObjectProperty(typeof(MoneyBillCategory))]
        public MoneyBillCategory loansTakenRepayedBillCategory;

        [FormerlySerializedAs("_loanPaymentsBillCategory")]
        [GameDataObjectProperty(typeof(MoneyBillCategory))]
        public MoneyBillCategory loanPaymentsBillCategory;

        public Stat loanStat;
        
        [SavegameSerialized]
        private List<Loan> _loans = new List<Loan>();

        /// <summary>
        /// The limit check uses info.type, but the amount, interest and duration come from the
        /// parameters. The principal is sent from the lender only when the template says the
        /// borrower receives money. Stats and analytics record only non-starter loans of the local
        /// player.
        /// </summary>
        public void AddLoan(IActor grantingActor, LoanInfo info, float amount, float interest, int duration, StaticWorldEventData e = null)
        {
            if (!CanTakeNewLoan(info.type))
            {
                Debug.LogError("Can't take new loan.");
                return;
            }

            _loans.Add(new Loan(grantingActor, info, amount, interest, duration, e));

            if (info.actorReceivesMoney)
            {
                // The starter bill category is used only when it is set and this is the starter
                // template; otherwise the taken/repaid category is used.
                MoneyBillCategory billCategory = starterLoanBillCategory != null && info == starterLoan
                                                     ? starterLoanBillCategory
                                                     : loansTakenRepayedBillCategory;
                
                MoneyManager.instance.EasyMoneySend(grantingActor.Get<IMoneyAgent>(), actor.Get<IMoneyAgent>(), amount, billCategory, Vector3.zero);
            }
            
            if (info.type != LoanType.STARTER && actor == Player.localPlayer)
            {
                loanStat.SetValue(amount, true, true);
                CachedManagerBehaviour<AnalyticsManager>.instance?.LoanTakenOut(amount);
            }

        }

        public bool CanRepay(Loan loan)
        {
            return loan.CanRepay(actor.Get<IMoneyAgent>());
        }

        /// <summary>
        /// Order matters: validate, pay, notify listeners while the loan is still listed, then
        /// remove it.
        /// </summary>
        public void RepayLoan(Loan loan)
        {
            if (!_loans.Contains(loan))
            {
                Debug.LogError("Attempting to repay unknown loan.");
                return;
            }

            if (!CanRepay(loan))
            {
                Debug.LogError("Cannot afford repaying loan.");
                return;
            }

            loan.Repay(actor.Get<IMoneyAgent>(), loansTakenRepayedBillCategory);

            loanRepaid?.Invoke(loan);
            
            _loans.Remove(loan);
        }

        /// <summary>
        /// Infinite-money difficulty blocks every loan type, including the starter. Only starter
        /// loans bypass the scenario's loan switch, and a missing scenario manager or missing
        /// parameters count as loans allowed.
        /// </summary>
        public bool CanTakeNewLoan(LoanType loanType)
        {
            if (loans.Count >= maxLoans) return false;
            if (ManagerBehaviour<GameParametersManager>.instance.difficulty.infiniteMoney) return false;

            return loanType == LoanType.STARTER || (ManagerBehaviour<ScenarioManager>.instance?.scenarioParameters?.loans ?? true);
        }

        /// <summary>
        /// Allows at most one loan per settlement.
        /// </summary>
        public bool CanTakeLoanFromSettlement(SettlementBase settlement)
        {
            return loans.TrueForAll(x => x.grantingActor != settlement);
        }

        #region Unity Lifecycle

        /// <summary>
        /// A loaded world resolves each loan's lender and template and returns before the starter
        /// loan code. The difficulty value is in millions: 1.5 gives a 1,500,000 starter loan from
        /// the State, using the template's APR and duration.
        /// </summary>
        public override void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            base.OnWorldBecameReady(isLoadedFromSavegame);

            TimeManager.instance.onMonthStart += OnMonthStart;

            if (isLoadedFromSavegame)
            {
                foreach (Loan loan in loans)
                {
                    loan.AfterSavegameLoad();
                }

                return;
            }
            
            // Already in savegame, don't add initial loan
            float initial = ManagerBehaviour<GameParametersManager>.instance.difficulty.loan;
            if (initial <= 0f || !CanTakeNewLoan(LoanType.STARTER)) return;

            AddLoan(State.instance, starterLoan, initial * 1000000, starterLoan.apr, starterLoan.duration);
        }

        #endregion

        private void OnMonthStart(GameDate gd)
        {
            PayForMonth();
        }
        
        /// <summary>
        /// The index advances only when nothing is removed, so removing a finished loan does not
        /// skip the next one.
        /// </summary>
        private void PayForMonth()
        {
            for (int i = 0; i < loans.Count;)
            {
                if (loans[i].PayForMonth(actor.Get<IMoneyAgent>(), loanPaymentsBillCategory))
                {
                    loans.RemoveAt(i);
                }
                else i++;
            }
        }
    }
}
