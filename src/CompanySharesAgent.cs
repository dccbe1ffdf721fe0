/*
 * Keeps a company's shares as a list of bundles, prices them from the company's stats, and moves
 * them between actors with money transfers. Buyers call PurchaseBundle on the issuing company's
 * agent, and holders call SellBundle on their own agent. Both check the request, pay through
 * MoneyManager, then reassign the holder. After a purchase, if one competitor holds every bundle,
 * TransferCompanyOwnership hands over regions, research and held shares, then kills the company.
 * Bundles are made in OnWorldBecameReady when none exist yet, and are kept in the savegame after
 * that.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    [SavegameEntityComponent]
    public class CompanySharesAgent : ActorComponent
    {
        /// <summary>
        /// Cap on any bundle price, applied after rounding in both GetBundlePurchasePrice and
        /// GetBundleSellPrice.
        /// </summary>
        private const int MAX_BUNDLE_PRICE = 999000000;

        public int bundleCount = 10;
        /// <summary>
        /// Used by canSellBundles: selling needs strictly more than this many own bundles still
        /// held, so with the default of 3 a company can sell while it holds 4 or more.
        /// </summary>
        public int sellMinLeftBundleCount = 3;
        
        [GameDataObjectProperty(typeof(MoneyBillCategory))]
        public MoneyBillCategory bundlePurchaseBillCategory;

        [GameDataObjectProperty(typeof(StaticWorldEventData))]
        public StaticWorldEventData shareBundleAcquiredEvent;

        [SavegameSerialized]
        protected List<CompanyShareBundle> _bundles = new List<CompanyShareBundle>();

        /// <summary>
        /// Each access builds a new ReadOnlyList over _bundles; holders are changed through each
        /// bundle's owner setter, not through this list.
        /// </summary>
        public ReadOnlyList<CompanyShareBundle> bundles
        { 
            get
            {
                return new ReadOnlyList<CompanyShareBundle>(this._bundles);
            }
        }

        /// <summary>
        /// Counts bundles of this company that the company itself still holds, not bundles it holds
        /// in other companies. For example, with 10 bundles of which 6 are sold, 4 remain, and 4
        /// &gt; 3 gives true.
        /// </summary>
        public bool canSellBundles
        {
            get
            {
                var myBundleCount = 0;
                foreach (CompanyShareBundle bundle in bundles)
                {
                    if (bundle.owner == actor)
                    {
                        myBundleCount++;
                    }
                }

                return myBundleCount > sellMinLeftBundleCount;
            }
        }

        public float GetCompanyValue()
        {
            return actor.Get<CompanyStats>().ComputeCompanyValue();
        }
        
        public float GetRegionsValue()
        {
            return actor.Get<CompanyStats>().ComputeRegionsValue();
        }
        
        /// <summary>
        /// The purchase price is size times company value, rounded and then capped. For example,
        /// size 0.1 and a company value of 12345.6 give 1234.56, which rounds to 1235.
        /// </summary>
        public int GetBundlePurchasePrice(CompanyShareBundle bundle)
        {
            return Mathf.Min(Mathf.RoundToInt(bundle.size * GetCompanyValue()), MAX_BUNDLE_PRICE);
        }
        
        /// <summary>
        /// The sell price uses the regions value instead of the company value, so buying and
        /// selling the same bundle can cost different amounts.
        /// </summary>
        public int GetBundleSellPrice(CompanyShareBundle bundle)
        {
            return Mathf.Min(Mathf.RoundToInt(bundle.size * GetRegionsValue()), MAX_BUNDLE_PRICE);
        }

        public int CountBundlesOwnedByCompetition()
        {
            int count = 0;
            foreach (CompanyShareBundle bundle in _bundles)
            {
                if (bundle.owner != actor)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Appends to the list it is given without clearing it, so callers that reuse one list must
        /// clear it first; when null is passed, ListPool supplies the list.
        /// </summary>
        public List<CompanyShareBundle> GetBundlesOwnedByCompetition(List<CompanyShareBundle> preAlloc = null)
        {
            ListPool<CompanyShareBundle>.GetIfNull(ref preAlloc);
            
            foreach (CompanyShareBundle bundle in bundles)
            {
                if (bundle.owner != actor)
                {
                    preAlloc.Add(bundle);
                }
            }

            return preAlloc;
        }
        
        /// <summary>
        /// Reads the given company's bundles and keeps those this actor holds, appending them to
        /// preAlloc.
        /// </summary>
        public List<CompanyShareBundle> GetOwnedBundles(IPlayer company, List<CompanyShareBundle> preAlloc = null)
        {
            ListPool<CompanyShareBundle>.GetIfNull(ref preAlloc);

            //Find all bundles of given company that we own
            foreach (CompanyShareBundle bundle in company.Get<CompanySharesAgent>().bundles)
            {
                if (bundle.owner == actor)
                {
                    preAlloc.Add(bundle);
                }
            }

            return preAlloc;
        }

        /// <summary>
        /// Walks the local player and every AI player from AiPlayerManager, so this actor's own
        /// company is included too.
        /// </summary>
        public List<CompanyShareBundle> GetOwnedBundles(List<CompanyShareBundle> preAlloc = null)
        {
            ListPool<CompanyShareBundle>.GetIfNull(ref preAlloc);

            GetOwnedBundles(Player.localPlayer, preAlloc);
            
            //Find all bundles we own
            foreach (AiPlayer act in ManagerBehaviour<AiPlayerManager>.instance.aiPlayers)
            {
                GetOwnedBundles(act, preAlloc);
            }

            return preAlloc;
        }
        
        /// <summary>
        /// Makes the same walk as the overload above but skips this actor's own company, whether
        /// that is the local player or an AI player.
        /// </summary>
        public List<CompanyShareBundle> GetOwnedBundlesExcludingMyCompany(List<CompanyShareBundle> preAlloc = null)
        {
            ListPool<CompanyShareBundle>.GetIfNull(ref preAlloc);
            
            //Find all bundles of other companies that we own
            if (actor != Player.localPlayer)
            {
                GetOwnedBundles(Player.localPlayer, preAlloc);
            }

            foreach (AiPlayer act in ManagerBehaviour<AiPlayerManager>.instance.aiPlayers)
            {
                if (actor != act)
                {
                    GetOwnedBundles(act, preAlloc);
                }
            }

            return preAlloc;
        }

        /// <summary>
        /// Called on the seller's agent. The bundle may belong to another company, and its price
        /// comes from that company's agent.
        /// </summary>
        public void SellBundle(CompanyShareBundle bundle, IActor to)
        {
            if (to == null)
            {
                Debug.LogError("Trying to sell bundle to null actor!");
                return;
            }
            
            if (!((IPlayer)bundle.company).hqBuilt)
            {
                Debug.LogError("Attempted to sell bundle for company with no hq!");
                return;
            }

            if (bundle.owner != actor)
            {
                Debug.LogError("Attempted to sell bundle that another company owns!");
                return;
            }
            
            // canSellBundles counts this actor's own company bundles, so the seller must keep more
            // than the minimum of its own shares even when the bundle being sold belongs to
            // another company.
            if(!canSellBundles)
            {
                Debug.LogWarning("Trying to sell bundle when having less owned bundles than the minimum!");
                return;
            }
            
            int salePrice = bundle.company.Get<CompanySharesAgent>().GetBundleSellPrice(bundle);
            
            // Money flows from the buyer to this seller, and the holder changes only after the
            // transfer call.
            ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(
                to.money, 
                actor.money,
                salePrice,
                bundlePurchaseBillCategory);
                
            bundle.owner = to;
            
            Debug.Log($"{actor.actorName} sold a share bundle to {to.actorName} for {salePrice}.");
            NotifyLocalPlayer(bundle);
        }

        /// <summary>
        /// Must be called on the agent of the bundle's company, as the checks below enforce. The
        /// purchaser pays whoever holds the bundle now, which is the company itself for a bundle
        /// that was never sold.
        /// </summary>
        public void PurchaseBundle(IActor purchaser, CompanyShareBundle bundle)
        {
            if (!((IPlayer)bundle.company).hqBuilt)
            {
                Debug.LogError("Attempted to purchase bundle for company with no hq!");
                return;
            }

            if (bundle.company != actor)
            {
                Debug.LogError("Attempted to purchase bundle for another company!");
                return;
            }

            if (bundle.owner == purchaser)
            {
                Debug.LogError(purchaser.actorName + " attempted to purchase a bundle it already owns!");
                return;
            }

            int purchasePrice = GetBundlePurchasePrice(bundle);
            // Affordability is checked against the full price before any money moves, so a refused
            // purchase leaves both sides unchanged.
            if (!purchaser.money.CanPayWithoutGoingNegative(purchasePrice))
            {
                Debug.LogError(purchaser.actorName + " attempted to purchase a bundle it cannot afford!");
                return;
            }


            ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(
                purchaser.money,
                bundle.owner.money,
                purchasePrice,
                bundlePurchaseBillCategory);

            bundle.owner = purchaser;

            Debug.Log($"{purchaser.actorName} purchased a share bundle of {actor.actorName} for {purchasePrice}.");

            // The holder is set before this check so the new purchase counts toward a takeover. A
            // takeover skips the local player notification, while the purchase event below is
            // dispatched in both cases.
            if (AllBundlesOwnedBySameCompetitor())
            {
                TransferCompanyOwnership(purchaser);
            }
            else
            {
                NotifyLocalPlayer(bundle);
            }

            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new CompanySharePurchasedEvent(purchaser));
        }

        /// <summary>
        /// Called after both sells and purchases; it acts on the bundle's company and holder, not
        /// on this agent's actor.
        /// </summary>
        private void NotifyLocalPlayer(CompanyShareBundle bundle)
        {
            // if we don't even have event to create, just return
            if (shareBundleAcquiredEvent == null) return;
            
            // only trigger this event if this is my company and the bundle is owned by someone else
            if (bundle.company != Player.localPlayer || bundle.owner == Player.localPlayer) return;

            // first end all existing ones
            Player.localPlayer.worldEvents.EndAllWithCondition(e => e.data == shareBundleAcquiredEvent);

            // create a new one
            WorldEventCreationParams creationParams = WorldEventCreationParams.GetFromPool();
            // Events with the same data were ended just above, so repeated acquisitions do not
            // stack up events for the local player.
            creationParams.forceEvent = true;
            ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(shareBundleAcquiredEvent, Player.localPlayer.worldEvents, creationParams);
        }

        /// <summary>
        /// Returns true only when every bundle has one holder and that holder is not this company.
        /// For example, holders A, A, A give true, while A, B or self, A give false. With no
        /// bundles the loop does not run and the method returns true.
        /// </summary>
        private bool AllBundlesOwnedBySameCompetitor()
        {
            IActor newOwner = null;
            
            foreach (CompanyShareBundle bundle in _bundles)
            {
                // The first bundle's holder becomes the reference; if that holder is this company,
                // the check below returns false at once.
                if(newOwner == null) newOwner = bundle.owner;

                if (bundle.owner == actor ||
                    bundle.owner != newOwner)
                {
                    //We or two or more companies owner a bundle.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The buildings are copied before Kill runs, so the sell panel opened at the end still
        /// receives them.
        /// </summary>
        private void TransferCompanyOwnership(IActor newOwner)
        {
            IPlayer thisCompany = (IPlayer) actor;

            if (!thisCompany.hqBuilt)
            {
                Debug.LogError($"{nameof(TransferCompanyOwnership)} invoked for {thisCompany} that didn't build hq yet!");
                return;
            }

            // If had to move the HeadOffice, return it to normal state and cancel the serialization, before its destroyed
            thisCompany.Get<HqRelocation>()?.RestoreHq();

            // Demolish headquarters.
            Demolish.All(new List<IDemolishable> { thisCompany.hq }, thisCompany);

            // If you become the new owner store the buildings to offer a City site sale later.
            List<Building> newOwnerBuildings = null;
            // Only a local player who takes over gets the building list; for an AI new owner it
            // stays null and no sell panel opens.
            if (newOwner == Player.localPlayer)
            {
                newOwnerBuildings = new List<Building>();
                newOwnerBuildings.AddRange(thisCompany.buildings);
            }

            // Transfer region ownership.
            foreach (Region region in ManagerBehaviour<RegionManager>.instance.regions)
            {
                //Find region owners
                if (ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region) == thisCompany)
                {
                    RegionPurchaseAgent.TransferRegionOwnership(region, newOwner, 0);
                }
            }

            // Complete research of the old company in the new one.
            List<TechTreeUnlock> unlocked = thisCompany.techTree.GetUnlocked();
            foreach (TechTreeUnlock tech in unlocked)
            {
                newOwner.techTree.research.CompleteResearch(tech);
            }
            // The unlocked list is handed back to ListPool after use, so nothing may keep a
            // reference to it.
            ListPool<TechTreeUnlock>.Return(unlocked);

            // Transfer owned compamy bundles.
            foreach (IActor act in ManagerBehaviour<ActorManager>.instance.actors)
            {
                IPlayer p = act as IPlayer;
                // Skips non-player actors and this company. This company's own bundles are not
                // reassigned here, because when this is called from PurchaseBundle the new owner
                // already holds all of them.
                if (p == null || p == thisCompany) continue;

                //Find bundles
                foreach (CompanyShareBundle bundleNew in p.Get<CompanySharesAgent>().bundles)
                {
                    if (bundleNew.owner == thisCompany)
                    {
                        bundleNew.owner = newOwner;
                    }
                }
            }

            //Dispatch
            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new HostileTakeoverEvent(thisCompany,newOwner));

            // Kill this players which will destroy all buildings.
            thisCompany.Kill();

            // Open the sell action panel.
            if (newOwnerBuildings != null && newOwnerBuildings.Count > 0)
            {
                ManagerBehaviour<EventDispatcher>.instance.DispatchEvent<OpenSellCompanyBuildingsRequestEvent>(new OpenSellCompanyBuildingsRequestEvent(newOwnerBuildings));
            }

            Debug.Log($"Ownership of {thisCompany.actorName} was transferred to {newOwner.actorName}.");
        }


        public override void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            base.OnWorldBecameReady(isLoadedFromSavegame);

            // Create bundles if the savegame does not already have them loaded.
            if (!isLoadedFromSavegame || _bundles.Count == 0)
            {
                // A loaded save with no bundles gets a fresh set, as in a new game, and a warning
                // is logged.
                if (isLoadedFromSavegame && _bundles.Count == 0)
                {
                    Debug.LogWarning("No stocks bundles found in the savegame!If updating from an older savegame version (< 112) this can be considered normal.");
                }
                // Each bundle gets an equal fraction; for example, a bundleCount of 10 gives 0.1
                // each. With a bundleCount of 0, the loop makes no bundles.
                float bundleSize = 1f / bundleCount;
                for (int i = 0; i < bundleCount; i++)
                {
                    _bundles.Add(new CompanyShareBundle(bundleSize, actor));
                }
            }
        }
    }

    // Event send when a HostileTakeover occurs
    public struct HostileTakeoverEvent
    {
        /// <summary>
        /// The company that was taken over; the event is dispatched before that company is killed.
        /// </summary>
        public IActor originalOwner;
        public IActor newOwner;

        public HostileTakeoverEvent(IActor originalOwner, IActor newOwner)
        {
            this.originalOwner = originalOwner;
            this.newOwner = newOwner;
        }
    }
}
