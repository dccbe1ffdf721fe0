/*
 * View models for the loans panel. Three fixed slots are rebound on each read to the local
 * player's current loans and sorted by APR. A list of settlement offers is built once and filtered
 * on each read to settlements that have not already lent to the player. BeginTakeLoan copies an
 * offer for editing in a confirmation popup, and ConfirmTakeLoan passes the chosen amount,
 * duration and APR to the player's loans agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SVGImporter;
using UnityEngine;
using Currency = BelnoTor.Currency;

namespace BelnoTor
{
    public class LoansPanelUIViewModel : MonoBehaviour
    {
        /// <summary>
        /// Resolved on every access, so it follows whichever player is local.
        /// </summary>
        private ILoansAgent agent => Player.localPlayer.loans;

        private readonly List<LoanUIVIewModel> _loans = new List<LoanUIVIewModel>();
        private readonly List<LoanUIVIewModel> _visibleLoans = new List<LoanUIVIewModel>();
        private readonly List<SettlementLoanViewModel> _settlementLoans = new List<SettlementLoanViewModel>();
        private readonly List<SettlementLoanViewModel> _availableSettlementLoans = new List<SettlementLoanViewModel>();
        private SettlementLoanViewModel _selectedLoan;
        
        [SerializeField, GameDataObjectProperty(typeof(LoanInfo))] private LoanInfo _settlementLoanTemplate;

        [SerializeField] private int _defaultDuration = 36;

        [SerializeField] private float _minimumAmount;
        [SerializeField] private int _minimumDuration;

        /// <summary>
        /// Slot i gets the agent's i-th loan, and unused slots are cleared. Loans beyond the third
        /// slot are not shown. For example, 2 loans bind slots 0 and 1, clear slot 2 and return 2
        /// entries. The same list instance is refilled and returned on every read.
        /// </summary>
        public List<LoanUIVIewModel> loans
        {
            get
            {
                for (int i = 0; i < _loans.Count; i++)
                {
                    LoanUIVIewModel vm = _loans[i];
                    if (i < agent.loans.Count)
                    {
                        vm.loan = agent.loans[i];
                    }
                    else
                    {
                        vm.loan = null;
                    }
                }

                _visibleLoans.Clear();
                foreach (var vm in _loans)
                {
                    if (vm.loan != null)
                    {
                        _visibleLoans.Add(vm);
                    }
                }
                
                // sort by apr (lowest first)
                _visibleLoans.Sort(LoanCompare);

                return _visibleLoans;
            }
        }

        private int LoanCompare(LoanUIVIewModel lhs, LoanUIVIewModel rhs)
        {
            return lhs.apr.CompareTo(rhs.apr);
        }

        private int LoanCompare(SettlementLoanViewModel lhs, SettlementLoanViewModel rhs)
        {
            return lhs.apr.CompareTo(rhs.apr);
        }

        /// <summary>
        /// Offers are created only while the list is empty, so settlements added afterwards never
        /// appear. Sorting happens at creation, using each offer's APR for its default duration at
        /// that moment. Filtering runs on every read.
        /// </summary>
        public List<SettlementLoanViewModel> availableSettlementLoans
        {
            get
            {
                if (_settlementLoans == null || _settlementLoans.Count == 0)
                {
                    foreach (var settlement in SettlementManager.instance.settlements)
                    {
                        SettlementLoanViewModel settlementLoan =
                            new SettlementLoanViewModel(settlement, _settlementLoanTemplate, _defaultDuration, _minimumAmount, _minimumDuration);
                        _settlementLoans.Add(settlementLoan);
                    }

                    _settlementLoans.Sort(LoanCompare);
                }

                _availableSettlementLoans.Clear();
                
                foreach (var loanOffer in _settlementLoans)
                {
                    if (agent.CanTakeLoanFromSettlement(loanOffer.settlement))
                    {
                        _availableSettlementLoans.Add(loanOffer);
                    }
                }

                return _availableSettlementLoans;
            }
        }

        public bool canTakeNewLoan => agent.CanTakeNewLoan(LoanType.SETTLEMENT);

        public bool settlementLoansPanelVisible { get; private set; }
        public bool confirmLoanPopupVisible { get; private set; }

        public SettlementLoanViewModel selectedLoan => _selectedLoan;

        public void ToggleSettlementLoansPanel()
        {
            settlementLoansPanelVisible = !settlementLoansPanelVisible;
        }

        /// <summary>
        /// A copy lets the popup change amount and duration without touching the listed offer. The
        /// copy keeps the duration, but its amount resets to the settlement's current maximum.
        /// </summary>
        public void BeginTakeLoan(SettlementLoanViewModel loan)
        {
            _selectedLoan = new SettlementLoanViewModel(loan);
            confirmLoanPopupVisible = true;
        }

        public void CancelTakeLoan()
        {
            _selectedLoan = null;
            confirmLoanPopupVisible = false;
        }

        /// <summary>
        /// Requires BeginTakeLoan first, since _selectedLoan must be set. The APR is recomputed
        /// from the selected duration at this point. The final toggle closes the offers panel only
        /// if it was open.
        /// </summary>
        public void ConfirmTakeLoan()
        {
            agent.AddLoan(_selectedLoan.settlement, _selectedLoan.info, _selectedLoan.selectedAmount, _selectedLoan.apr, _selectedLoan.selectedDuration);
            CancelTakeLoan();
            ToggleSettlementLoansPanel();
        }

        #region Unity lifecycle

        /// <summary>
        /// Three slots, so the panel lists at most three loans.
        /// </summary>
        private void Awake()
        {
            _loans.Add(new LoanUIVIewModel());
            _loans.Add(new LoanUIVIewModel());
            _loans.Add(new LoanUIVIewModel());
        }

        #endregion
    }

    public class LoanUIVIewModel
    {
        public Loan loan { get; set; }

        /// <summary>
        /// The template title may contain a placeholder for the lender's name. If formatting fails,
        /// the raw title is shown.
        /// </summary>
        public string title
        {
            get
            {
                try
                {
                    return loan != null ? string.Format(loan.title, loan.grantingActor.actorName) : string.Empty;
                }
                catch (FormatException)
                {
                    return loan.title;
                }
            }
        }

        public SVGAsset icon => loan?.icon;

        /// <summary>
        /// Shows remaining principal without interest, the same amount an early repayment would
        /// charge.
        /// </summary>
        public string amount =>  Currency.ToString(loan?.amountToPay ?? 0); 

        public int duration => loan?.remainingPayments ?? 0;
        public float apr => loan?.apr ?? 0;
        /// <summary>
        /// Whole percent: an APR of 0.2 shows "20".
        /// </summary>
        public string aprString => (apr*100).ToString("N0");

        public bool canAffordRepaying => loan != null && Player.localPlayer.loans.CanRepay(loan);

        public string monthlyPayment => Currency.ToString(loan?.GetMonthlyPaymentAmount(Player.localPlayer) ?? 0);

        public void Repay()
        {
            Player.localPlayer.loans.RepayLoan(loan);
        }
    }

    /// <summary>
    /// One settlement's loan offer for the local player. The maximum amount, maximum duration and
    /// APR are recomputed from the settlement on each read. The Add methods keep the selected
    /// amount and duration between the configured minimums and those maximums.
    /// </summary>
    public class SettlementLoanViewModel
    {
        public SettlementBase settlement { get; }

        public LoanInfo info { get; }
        
        public string settlementName => settlement.settlementName;
        public SVGAsset icon => info.icon;

        public float amount => settlement.GetLoanAmount(Player.localPlayer);
        public string amountString => Currency.ToString(amount);

        public float selectedAmount { get; set; }

        public string selectedAmountString => Currency.ToString(selectedAmount);

        private float _minimumAmount;

        public float apr => settlement.GetLoanApr(Player.localPlayer, selectedDuration);
        /// <summary>
        /// One optional decimal: 0.125 shows "12.5" and 0.1 shows "10".
        /// </summary>
        public string aprString => (apr * 100).ToString("0.#");

        public int duration => settlement.GetLoanDuration(Player.localPlayer);

        public int selectedDuration { get; set; }

        private int _minimumDuration;

        /// <summary>
        /// Uses the APR for the currently selected duration, so changing the duration changes both
        /// APR and payment.
        /// </summary>
        public float monthlyPayement => Loan.GetMonthlyPaymentAmount(settlement, Player.localPlayer, selectedAmount, apr, selectedDuration);

        public string monthlyPayementString => Currency.ToString(monthlyPayement);

        public bool canIncrementAmount => selectedAmount < amount;
        public bool canDecrementAmount => selectedAmount > _minimumAmount;

        public bool canIncrementDuration => selectedDuration < duration;
        public bool canDecrementDuration => selectedDuration > _minimumDuration;

        /// <summary>
        /// The starting duration is taken as given, without clamping, and the amount starts at the
        /// settlement's maximum.
        /// </summary>
        public SettlementLoanViewModel(SettlementBase settlement, LoanInfo info, int selectedDuration, float minimumAmount, int minimumDuration)
        {
            this.settlement = settlement;
            this.info = info;
            this._minimumAmount = minimumAmount;
            this.selectedDuration = selectedDuration;
            this._minimumDuration = minimumDuration;

            this.selectedAmount = this.amount;
        }

        public SettlementLoanViewModel(SettlementLoanViewModel loan) : this(loan.settlement, loan.info, loan.selectedDuration, loan._minimumAmount, loan._minimumDuration)
        {
            
        }

        public void ChangeAmount(int amount)
        {
            AddToAmount(amount);
        }

        public void ChangeDuration(int amount)
        {
            AddToDuration(amount);
        }
        
        /// <summary>
        /// Example: minimum 10000, maximum 50000, selected 45000, adding 10000 gives 50000.
        /// </summary>
        private void AddToAmount(float amount)
        {
            this.selectedAmount = Mathf.Clamp(this.selectedAmount + amount, _minimumAmount, this.amount);
        }

        /// <summary>
        /// Example: minimum 12, maximum 60, selected 18, adding -12 gives 12.
        /// </summary>
        public void AddToDuration(int amount)
        {
            this.selectedDuration = Mathf.Clamp(this.selectedDuration + amount, _minimumDuration, this.duration);
        }
    }
}
