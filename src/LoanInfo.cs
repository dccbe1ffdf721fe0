/*
 * Asset template for a kind of loan, holding its type, title, icon, default terms, grace months
 * before the first payment, and whether the borrower is paid the principal.
 */
using SVGImporter;
using UnityEngine;

namespace BelnoTor {
    [CreateAssetMenu(fileName = "New Loan Info", menuName = "Rise of Industry/Loan Info")]
    public class LoanInfo : ScriptableObject
    {
        public LoanType type;
        public new string title;
        public SVGAsset icon;
        public float amount;
        public float apr;
        public int duration;
        public int firstPaymentAfter;
        public bool actorReceivesMoney = true;
    }
}
