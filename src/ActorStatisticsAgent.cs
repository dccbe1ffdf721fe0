/*
 * Collects per-actor statistics: a cashflow rating, the top produced and top sold products, the
 * tech tree with the most unlocks, and the regions whose permit the actor owns.
 * OnLateWorldBecameReady builds the first values and subscribes to tech-unlock, permit-change and
 * month-start events, which keep them current. OnDestroy removes those subscriptions, skipping any
 * manager that no longer exists. Product tops are rebuilt from scratch each month into reused
 * caches, while unlock counts and permits change step by step. Only the two top product lists are
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor {
	[SavegameEntityComponent]
	public class ActorStatisticsAgent : ActorComponent, IStatisticsAgent, ILateWorldReadyListener {
		public ActorCashflow cashflow { get; private set; }
		public TechTree mainTechTree { get; private set; }

		[SavegameSerialized]
		private List<Product> _topSales = new List<Product>();

		[SavegameSerialized]
		private List<Product> _topProduction = new List<Product>();

		[FormerlySerializedAs("produtStatisticsRange")]
		public GamePeriod productStatisticsRange;
		public int topProductsAmount;

		public int prosperingThreshold;
		[GameDataObjectProperty(typeof(BuildingTag))]
		public BuildingTag[] statisticsTags;

		private Dictionary<TechTree, int> _techTreeUnlockCount = new Dictionary<TechTree, int>();
		private Dictionary<ProductDefinition, Product> _producedCache = new Dictionary<ProductDefinition, Product>();
		private Dictionary<ProductDefinition, Product> _soldCache = new Dictionary<ProductDefinition, Product>();

		public List<Product> topProduction => _topProduction;
		public List<Product> topSales => _topSales;

		public List<Region> ownedPermits { get; } = new List<Region>();

		/// <summary>
		/// Holds the bill categories of every REOCCURRING overview category; ComputeCashFlow sums
		/// income and expenses over exactly these.
		/// </summary>
		private List<MoneyBillCategory> reoccurringCategories = new List<MoneyBillCategory>();


		public int CountBuildingsWithTag(BuildingTag tag) {
			return actor.buildings.Count(tag);
		}

		public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Distinct drops a bill category listed under several overview categories, so its
			// money is counted once.
			reoccurringCategories.AddRange(
				GameData.instance.GetAssetsRO(typeof(MoneyOverviewCategory))
				.Cast<MoneyOverviewCategory>()
				.Where(c => c.type == MoneyOverviewCategory.Type.REOCCURRING)
				.SelectMany(c => c.billCategories)
				.Distinct());
				
			// Unlock counts and mainTechTree are set here only when the TechTreeManager exists and
			// is initialized; otherwise mainTechTree stays null until the first unlock event.
			if (ManagerBehaviour<TechTreeManager>.instance?.isInitialized ?? false) {
				var trees = GameData.instance.GetAssetsRO(typeof(TechTree));
				foreach (TechTree tree in trees) {
					var count = tree.unlocks.Count(u => actor.techTree.IsUnlocked(u));
					_techTreeUnlockCount[tree] = count;
				}

				// The highest unlock count wins. On a tie, the stable sort keeps whichever tree
				// the dictionary enumerates first.
				mainTechTree = _techTreeUnlockCount.OrderByDescending(kv => kv.Value).First().Key;
			}
			
			// Add Available Region Permits
			//
			foreach (var region in ManagerBehaviour<RegionManager>.instance.regions) {
				
				// Initial permits are checked against the full permit; later changes go through
				// OnRegionPermitChanged.
				if (ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(actor, region, ManagerBehaviour<PermitManager>.instance.fullPermit)) {
					ownedPermits.Add(region);
				}
			}

            actor.techTree.onUnlocked += OnResearchUnlocked;
			ManagerBehaviour<PermitManager>.instance.onRegionPermitChangeEvent += OnRegionPermitChanged;
			ManagerBehaviour<TimeManager>.instance.onMonthStart += UpdateCashFlow;	// start of month is needed for MonoliteExpenses
			ManagerBehaviour<TimeManager>.instance.onMonthStart += UpdateProductStatistics;
			// Computed once now, so cashflow has a value before the first month start.
			UpdateCashFlow(ManagerBehaviour<TimeManager>.instance.today);
		}

		private void OnDestroy() {
            if (actor.techTree != null) {
                actor.techTree.onUnlocked -= OnResearchUnlocked;
            }
			if (ManagerBehaviour<PermitManager>.instance != null) {
				ManagerBehaviour<PermitManager>.instance.onRegionPermitChangeEvent -= OnRegionPermitChanged;
			}
			if (ManagerBehaviour<TimeManager>.instance != null) {
				ManagerBehaviour<TimeManager>.instance.onMonthStart -= UpdateCashFlow;
				ManagerBehaviour<TimeManager>.instance.onMonthStart -= UpdateProductStatistics;
			}
        }

        private void UpdateProductStatistics(GameDate today) {
            // The window starts at today minus the statistics period, clamped to MIN_DATE.
            var productRangeStart = today - productStatisticsRange;
            productRangeStart = productRangeStart < GameDate.MIN_DATE ? GameDate.MIN_DATE : productRangeStart;

			_producedCache.Clear();
			// Sums, per product, what each recipe user produced in the window, for every result of
			// every recipe it can run.
			foreach (var user in actor.buildings.recipeUsers) {
				foreach (var recipe in user.availableRecipes) {
					foreach (var prod in recipe.result.entries) {
						UpdateProductAmount(_producedCache, prod.definition, user.GetProducedInRange(prod.definition, productRangeStart, today));
					}
                }
			}

			topProduction.Clear();
			// Keeps the topProductsAmount largest totals; a value of 0 leaves the list empty.
			topProduction.AddRange(_producedCache.Values.OrderByDescending(pq => pq.amount).Take(topProductsAmount));

			_soldCache.Clear();
			// Sales are only looked up for products in the production totals, summed over all
			// settlements for this actor.
			foreach (var producedEntry in _producedCache) {
				foreach (var settlement in ManagerBehaviour<SettlementManager>.instance.settlements) {
					UpdateProductAmount(_soldCache, producedEntry.Key, settlement.productStatistics.GetSoldCount(producedEntry.Key, productRangeStart, today, actor));
				}
			}

			topSales.Clear();
			topSales.AddRange(_soldCache.Values.OrderByDescending(pq => pq.amount).Take(topProductsAmount));
		}

        private void UpdateProductAmount(Dictionary<ProductDefinition, Product> dict, ProductDefinition definition, int amount) {
            // Zero or negative amounts are ignored, so the caches and top lists hold only products
            // with a positive total.
            if (amount > 0) {
                Product producedCache;
                if (dict.TryGetValue(definition, out producedCache)) {
                    producedCache.amount += amount;
                } else {
                    dict.Add(definition, Product.Create(definition, amount));
                }
            }
        }

        private void OnRegionPermitChanged(Region region)
        {
			bool hasPermit = ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(actor, region, null);
            bool containsPermit = ownedPermits.Contains(region);

            // Changes the list only when it disagrees with the permit manager, so a repeated event
            // adds no duplicate.
            if (containsPermit && !hasPermit)
            {
                ownedPermits.Remove(region);
            }
            else if (hasPermit && !containsPermit)
            {
                ownedPermits.Add(region);
            }
        }

        private void OnResearchUnlocked(TechTreeUnlock unlock) {
            foreach (var placement in unlock.trees) {
                // Each tree the unlock appears in gains one, with 0 as the default for a tree not
                // yet counted. Example: tree A at 4 and tree B at 5; an unlock in both gives 5 and
                // 6.
                _techTreeUnlockCount.SetSafe(placement.tree, _techTreeUnlockCount.GetSafe(placement.tree, 0) + 1);
            }

            mainTechTree = _techTreeUnlockCount.OrderByDescending(kv => kv.Value).First().Key;
        }
		
		private void UpdateCashFlow(GameDate gd) {
			cashflow = ComputeCashFlow(gd);
		}

        private ActorCashflow ComputeCashFlow(GameDate today) {
            // The window covers the month before today and ends yesterday, with the start clamped
            // to MIN_DATE.
            var start = today - GamePeriod.month;
            start = start < GameDate.MIN_DATE ? GameDate.MIN_DATE : start;
            var end = today.AddDays(-1);

            double totalIncome = 0.0;
            double totalExpenses = 0.0;

            foreach (var category in reoccurringCategories) {
                totalIncome += actor.money.GetIncome(start, end, category);
                totalExpenses += actor.money.GetExpenses(start, end, category);
            }

            var feeInPreviousMonth = totalIncome - totalExpenses;
            var balance = ManagerBehaviour<MoneyManager>.instance.GetBalance(actor.money);

            // The checks run in order. With prosperingThreshold 1000: net -200 and balance -50
            // gives BLEEDING; net -200 and balance 3000 gives LOSING; net 1500 gives PROSPERING;
            // net 400 gives GAINING. Net -200 with a balance of exactly 0 passes neither loss
            // check and also ends as GAINING.
            if (feeInPreviousMonth < 0 && balance < 0) {
                return ActorCashflow.BLEEDING;
            }
            if (feeInPreviousMonth < 0 && balance > 0) {
                return ActorCashflow.LOSING;
            }
            if (feeInPreviousMonth > prosperingThreshold) {
                return ActorCashflow.PROSPERING;
            }
            return ActorCashflow.GAINING;
        }
	}
}
