/*
 * A saved share of one company, holding a fraction size, the issuing company and the current
 * holder. Pricing and purchase are passed on to the issuing company's CompanySharesAgent, so this
 * class holds state and no rules of its own.
 */
using UnityEngine;

namespace BelnoTor
{
    [SavegameSpecialSerialized]
    public class CompanyShareBundle
    {
        [SavegameSerialized]
        private float _size;
        [SavegameSerialized]
        private IActor _company;
        [SavegameSerialized] private IActor _owner;

        public float size => _size;
        public IActor company => _company;

        public IActor owner
        {
            get => _owner;
            set => _owner = value;
        }

        public CompanyShareBundle() {}

        public CompanyShareBundle(float size, IActor company)
        {
            _size = size;
            // A new bundle starts out held by its own company.
            _company = _owner = company;
        }

        public int GetPrice()
        {
            return _company.Get<CompanySharesAgent>().GetBundlePurchasePrice(this);
        }
        
        public void Purchase(IActor purchases)
        {
            _company.Get<CompanySharesAgent>().PurchaseBundle(purchases, this);
        }

    }
}
