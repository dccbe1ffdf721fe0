using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    [SavegameEntityComponent]
    public class AiPlayerCompanySharesAgent : CompanySharesAgent
    {
        [Range(0f, 1f)]
        public float purchaseOwnBundlesChance = 0.5f;

        [Range(0f, 1f)]
        public float purchaseFromAlreadyOwnedCompanyChance = 0.75f;

        public float bundlePriceThreshold = 0.2f;

        public RangedInt purchaseInitialCooldownInMonths;
        public RangedInt purchaseCooldownInMonths;

        [SavegameSerialized]
        private int _cooldownInDays;

        private List<CompanyShareBundle> _tempBundles = new List<CompanyShareBundle>();
        private List<CompanyShareBundle> _tempAffordableBundles = new List<CompanyShareBundle>();

        private enum FindAfforableBundleBehaviour
        {
            // Attempts to purchase a bundle of a comapny that the AI company already owns bundles from
            ALREADY_OWNED_COMPANY,

            // Attempts to purchase a bundle from a comapny that the AI company does not own bundles from
            NEW_COMPANY
        }

        public override void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            base.OnWorldBecameReady(isLoadedFromSavegame);

            if (!isLoadedFromSavegame)
            {
                // set initial cooldown
                _cooldownInDays = purchaseInitialCooldownInMonths.RandomInRange() * GameDate.DAYS_PER_MONTH;
            }

            ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
        }

        private void OnDestroy()
        {
            if (ManagerBehaviour<TimeManager>.instance != null)
            {
                ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
            }
        }

        private void OnDayEnd(GameDate gd)
        {
            DailyTick();
        }

        // Daily tick
        private void DailyTick()
        {
            // tick down cooldown
            if (--_cooldownInDays > 0) return;

            // reset cooldown for next iteration
            _cooldownInDays = purchaseCooldownInMonths.RandomInRange() * GameDate.DAYS_PER_MONTH;

            //only buy once in a single tick
            PurchaseBundle();
        }

        private void PurchaseBundle()
        {
            Debug.Log($"{actor} attempting to purchase stocks.");

            CompanyShareBundle selectedBundle = FindAffordableBundleFromOwnCompany();
            // One roll serves both decisions, so the two chances are not independent: with 0.5 and
            // 0.75, a roll of 0.6 skips the buy-back and then picks the already-owned company.
            float roll = Random.value;

            // see if our own bundle was rolled against target chance
            if (selectedBundle != null && roll < purchaseOwnBundlesChance)
            {
                Debug.Log($"{actor} decided to purchase back stocks from {selectedBundle.owner}.");
                PurchaseBundle(selectedBundle);
                return;
            }

            // try find affordable bundle of already owned companies
            CompanyShareBundle alreadyOwnedBundle = FindAffordableBundle(FindAfforableBundleBehaviour.ALREADY_OWNED_COMPANY);

            // try find affordable bundle of a new company
            CompanyShareBundle newCompanyBundle = FindAffordableBundle(FindAfforableBundleBehaviour.NEW_COMPANY);

            // if both were found, roll against target chance
            if (alreadyOwnedBundle != null &&
                newCompanyBundle != null)
            {
                selectedBundle = roll < purchaseFromAlreadyOwnedCompanyChance ? alreadyOwnedBundle : newCompanyBundle;
            }
            else if (alreadyOwnedBundle != null)
            {
                selectedBundle = alreadyOwnedBundle;
            }
            else
            {
                selectedBundle = newCompanyBundle;
            }

            if (selectedBundle != null)
            {
                Debug.Log($"{actor} decided to purchase stocks of {selectedBundle.company}.");
                PurchaseBundle(selectedBundle);
            }
            else
            {
                Debug.Log($"{actor} could not find any stocks to purchase.");
            }
        }

        /// <summary>
        /// Despite the name, this looks for bundles of this AI's own company that rivals hold, and
        /// returns the first one it can afford in list order.
        /// </summary>
        private CompanyShareBundle FindAffordableBundleFromOwnCompany()
        {
            _tempBundles.Clear();
            GetBundlesOwnedByCompetition(_tempBundles);
            if (CanAffordAnyBundle(_tempBundles, out var  bundle))
            {
                return bundle;
            }

            return null;
        }

        /// <summary>
        /// Takes at most one candidate per rival, the first bundle not already ours, then picks one
        /// at random, so every rival gets an equal chance whatever its bundle count.
        /// </summary>
        private CompanyShareBundle FindAffordableBundle(FindAfforableBundleBehaviour behaviour)
        {
            _tempAffordableBundles.Clear();

            foreach (IActor act in ManagerBehaviour<ActorManager>.instance.actors)
            {
                // Skip myself.
                if (actor == act)
                    continue;

                IPlayer p = act as IPlayer;
                if (p == null)
                    continue;

                _tempBundles.Clear();
                GetOwnedBundles(p, _tempBundles);
                
                // Depending on what is allowed, check the list of bundles owned by the type of comaptny
                if (behaviour == FindAfforableBundleBehaviour.ALREADY_OWNED_COMPANY && _tempBundles.Count > 0 ||
                    behaviour == FindAfforableBundleBehaviour.NEW_COMPANY && _tempBundles.Count == 0)
                {
                    // Get bundles sold by this company to competitors (at least one needed).
                    CompanySharesAgent agent = p.Get<CompanySharesAgent>();

                    // Iterate until we find a bundle we can afford.
                    foreach (CompanyShareBundle bundle in agent.bundles)
                    {
                        // Skip self owned bundles
                        if (bundle.owner == actor)
                        {
                            continue;
                        }

                        // we reached a point where the bundle cannot be afforded without getting negative money
                        // since bundles are ordered, we can stop our search here
                        if (!CanAffordBundle(bundle))
                        {
                            // Bundles of one company share the same price, so once the first
                            // candidate is too dear the rest will be too.
                            break;
                        }

                        _tempAffordableBundles.Add(bundle);

                        // We found a bundle we can afford, stop searching this company.
                        break;
                    }
                }

            }

            if (_tempAffordableBundles.Count == 0) return null;

            return Utils.RandomItem(_tempAffordableBundles);
        }

        private void PurchaseBundle(CompanyShareBundle bundle)
        {
            bundle.Purchase(actor);
        }

        /// <summary>
        /// The limit is a fraction of our own company's value, not our cash. With our first bundle
        /// costing 10,000 and a threshold of 0.2, any bundle up to 2,000 qualifies. The actual
        /// purchase still checks the buyer can pay.
        /// </summary>
        public bool CanAffordBundle(CompanyShareBundle bundle)
        {
            // Note that for simplicity we just check for bundles[0], because we know that bundle prices are only different for each bundle based on what value it has and not based on time.
            return bundle.GetPrice() <= Mathf.RoundToInt(GetBundlePurchasePrice(bundles[0]) * bundlePriceThreshold);
        }

        /// <summary>
        /// Returns the first affordable bundle in list order, or false with a null result when the
        /// list is empty or none qualifies.
        /// </summary>
        public bool CanAffordAnyBundle(List<CompanyShareBundle> bundles, out CompanyShareBundle affordableBundle)
        {
            affordableBundle = null;
            
            foreach (CompanyShareBundle bundle in bundles)
            {
                if (CanAffordBundle(bundle))
                {
                    affordableBundle = bundle;
                    return true;
                }
            }

            return false;
        }
    }
}
