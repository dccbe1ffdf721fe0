/*
 * One loan: principal, APR, duration in months and a count of payments made. It is either paid off
 * month by month through PayForMonth after its grace months, or repaid at once with Repay. The
 * lender and LoanInfo are saved only as a GUID and a prefab identifier. OnSavegameSerialize must
 * run before saving and AfterSavegameLoad after loading to convert them.
 */
using System;
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
    [SavegameSpecialSerialized]
    public class Loan
    {
        /// <summary>
        /// Leaves grantingActor and _info null until AfterSavegameLoad resolves them.
        /// </summary>
        public Loan()
        {
        }

        public Loan(IActor grantingActor, LoanInfo info, float amount, float apr, int duration, StaticWorldEventData e)
        {
            this.grantingActor = grantingActor;
            _info = info;
            _amount = amount;
            _apr = apr;
            _duration = duration;
            _eventData = e;
            // Grace months come from the template, not from the passed terms.
            freeMonthsLeft = _info.firstPaymentAfter;
        }

        public IActor grantingActor { get; private set; }

        private LoanInfo _info;
        public LoanType type => _info.type;
        public string title => _info.title;
        public SVGAsset icon => _info.icon;
        
        [SavegameSerialized]
        private Guid _savegameGrantingActor;
        [SavegameSerialized]
        private SavegamePrefabIdentifier _savegameInfo;
        
        [SavegameSerialized]
        private int _paymentsAmount;
        [SavegameSerialized]
        private float _amount;
        [SavegameSerialized]
        private float _apr;
        [SavegameSerialized]
        private int _duration;
        [SavegameSerialized]
        private int freeMonthsLeft = 0;
        [SavegameSerialized(isGameDataEntity = true)]
        private StaticWorldEventData _eventData;

        public float amount => _amount;

        /// <summary>
        /// The APR is applied once over the whole loan: 1000 at 0.1 gives 1100.
        /// </summary>
        public float amountWithApr => amount * (1 + apr);

        public StaticWorldEventData eventData => _eventData;

        public float apr
        {
            get => _apr;
            set => _apr = value;
        }

        public int duration => _duration;

        public int remainingPayments => duration - _paymentsAmount;

        /// <summary>
        /// The remaining share of principal only, with no interest. For example, 1200 over 12
        /// months with 3 payments made gives 9/12 × 1200 = 900.
        /// </summary>
        public float amountToPay => (((float)remainingPayments) / duration) * amount;

        /// <summary>
        /// During grace months it only decrements the counter and returns false. Afterwards it
        /// sends one monthly payment without checking whether the payer can afford it. It returns
        /// true once the payment count reaches duration, which tells the caller to drop the loan.
        /// </summary>
        public bool PayForMonth(IMoneyAgent sender, MoneyBillCategory billCategory)
        {
            if (freeMonthsLeft > 0)
            {
                freeMonthsLeft--;
                return false;
            }
            
            MoneyManager.instance.EasyMoneySend(sender, grantingActor.Get<IMoneyAgent>(),
                                                this.GetMonthlyPaymentAmount(sender.actor),
                                                billCategory, Vector3.zero);

            return ++_paymentsAmount >= duration;
        }

        public bool CanRepay(IMoneyAgent sender)
        {
            return sender.CanPayWithoutGoingNegative(amountToPay);
        }

        /// <summary>
        /// Does nothing when the payer cannot cover amountToPay without going negative. It does not
        /// mark the loan as finished; the caller removes it.
        /// </summary>
        public void Repay(IMoneyAgent sender, MoneyBillCategory billCategory)
        {
            if (!CanRepay(sender)) return;

            MoneyManager.instance.EasyMoneySend(sender, grantingActor.Get<IMoneyAgent>(), amountToPay, billCategory, Vector3.zero);
        }

        public float GetMonthlyPaymentAmount(IActor payingActor)
        {
            return GetMonthlyPaymentAmount(grantingActor, payingActor, amount, apr, duration);
        }

        /// <summary>
        /// Monthly payment = modifier × amount × (1 + apr) / duration. For example, 12000 at 0.2
        /// over 24 months gives 600 with modifier 1. The payer's loan payment modifier applies only
        /// when the lender is a settlement; otherwise the modifier stays 1.
        /// </summary>
        public static float GetMonthlyPaymentAmount(IActor grantingActor, IActor payingActor, float amount, float apr, int duration)
        {
            float loanPaymentModifier = 1f;
            
            SettlementBase settlementLender = grantingActor as SettlementBase;
            if (settlementLender)
            {
                loanPaymentModifier = payingActor.modifiers.GetLoanPaymentModifier(settlementLender);
            }
            
            return loanPaymentModifier * amount * (1 + apr) / duration;
        }

        public void OnSavegameSerialize()
        {
            _savegameGrantingActor = GuidMapper.instance.GetGUIDForObject(grantingActor);
            _savegameInfo = SavegamePrefabIdentifier.Create(_info);
        }

        public void AfterSavegameLoad()
        {
            grantingActor = GuidMapper.instance.GetObjectByGuid<IActor>(_savegameGrantingActor);
            _info = (LoanInfo) _savegameInfo.GetPrefab();
        }
    }
}
