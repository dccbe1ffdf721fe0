/*
 * Building bookkeeping and the components that run a settlement over time. The building collection
 * keeps shop and house lists and remembers a contracts target. The growth component turns consumed
 * products into a desired population, which the real population reaches only as far as houses
 * allow. The death manager tears a settlement down at day end once its population reaches zero,
 * while the manager creates settlements, marks urban tiles and runs the initial build passes.
 * Tiers are sorted by id into a linked chain when game data loads, shop lists back the sales
 * statistics, and a Markov chain generates names.
 */
using System.Collections.Generic;
using System.Linq;
using Eco.Economy;
using Eco.PropertySystem;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[SavegameSpecialSerialized]
	public class SettlementBuildingCollection : ActorBuildingCollection
	{
		/// <summary>
		/// Set whenever an added building has a ContractsTarget, so the last such building added
		/// wins; removing a building does not reset it.
		/// </summary>
		public ContractsTarget contractTarget { get; private set; }

		public List<Shop> shops { get; } = new List<Shop>();

		public List<ResidentialBuilding> houses { get; } = new List<ResidentialBuilding>();

		protected override void AddBuildingComponents(Building building)
		{
			base.AddBuildingComponents(building);
			// The same helper is called with true in RemoveBuildingComponents, so both lists
			// follow buildings as they are added and removed.
			this.UpdateBuildingComponents(building, shops);
			this.UpdateBuildingComponents(building, houses);

			ContractsTarget newContractTarget = building.GetComponent<ContractsTarget>();
			if (newContractTarget)
			{
				contractTarget = newContractTarget;
			}
		}
		protected override void RemoveBuildingComponents(Building building)
		{
			base.RemoveBuildingComponents(building);
			this.UpdateBuildingComponents(building, shops, true);
			this.UpdateBuildingComponents(building, houses, true);
		}
	}

	/// <summary>
	/// Kills a settlement at most once, either on demand or when a day ends with the settlement
	/// alive and its population at zero or below.
	/// </summary>
	[LocalizedType]
	public class SettlementDeathManager : SettlementBehaviour, ISettlementDeathManager
	{
		[GameDataObjectProperty(typeof(Building), null)]
		public Building deadTownCenterPrefab;
		public string deadTownCenterNameFormat;

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			// The day-end handler is subscribed only once the world is ready, and it is removed in
			// OnDestroy or after the settlement dies.
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			// The TimeManager instance is checked first because it may already be destroyed during
			// teardown.
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		private void OnDayEnd(GameDate date)
		{
			if (!settlement.isDead && settlement.population <= 0)
			{
				KillSettlement();
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		public void KillSettlement()
		{
			// Guarded so that only the first call does anything, whether it comes from OnDayEnd or
			// from elsewhere.
			if (settlement.isDead) return;
			
			// Destinations and contracts are cleared before the town center is replaced and the
			// buildings are killed; isDead is set only after all five steps.
			ClearAllDestinations();
			DisableRecipeUsers();
			ClearAllContracts();
			ReplaceTownCenter();
			KillAllBuildings();

			settlement.isDead = true;
			Debug.Log($"Settlement '{settlement.settlementName}' was killed.");
		}

		private void ReplaceTownCenter()
		{
			// Name, tile coordinates and facing are captured before demolition, so the replacement
			// can take the same spot and a name built from the old one.
			Building townCenter = settlement.region.regionalBuilding;
			string townCenterName = townCenter.buildingPanelName;
			Int2 position = Tile.GetCoordinates(townCenter.transform.position);
			Direction facing = (Direction)Tile.GetDirection(townCenter.transform.rotation);

			var buildingsList = ListPool<IDemolishable>.Get();
			buildingsList.Add(townCenter);
			Demolish.All(buildingsList, settlement);
			ListPool<IDemolishable>.Return(buildingsList);

			// With no dead prefab assigned, the town center is demolished and not replaced.
			if (deadTownCenterPrefab)
			{
				settlement.region.regionalBuilding = Building.Create(deadTownCenterPrefab, position.x, position.y, facing, settlement, null);
				// deadTownCenterNameFormat is a string.Format pattern whose {0} receives the old
				// town center's panel name.
				settlement.region.regionalBuilding.buildingName = string.Format(deadTownCenterNameFormat, townCenterName);
			}
		}

		private void ClearAllDestinations()
		{
			// A set holds the logistics of the contracts target and of every shop, so duplicates
			// are ignored.
			HashSet<BuildingLogistics> planetDestinationsToClear = new HashSet<BuildingLogistics>();

			if (settlement.buildings.contractTarget)
			{
				planetDestinationsToClear.Add(settlement.buildings.contractTarget.logistics);
			}
			foreach (Shop building in settlement.buildings.shops)
			{
				planetDestinationsToClear.Add(building.logistics);
			}

			// Every building in the world is scanned, because slots and transport requests on any
			// building can name these destinations.
			foreach (Building building in ManagerBehaviour<BuildingManager>.instance.buildingsList)
			{
				ManualDestinationManager transportManager = building.GetComponent<ManualDestinationManager>();
				if (transportManager)
				{
					// Walks the slots from last to first, which stays correct even if clearing a
					// slot removes it from the list.
					for (int ii = transportManager.slots.Count - 1; ii >= 0; --ii)
					{
						ManualDestinationSlot slot = transportManager.slots[ii];
						if (slot.destination && planetDestinationsToClear.Contains(slot.destination))
						{
							slot.Clear(true);
						}
					}
				}

				BuildingTransportManager transportManagerExtended = building.GetComponent<BuildingTransportManager>();
				if (transportManagerExtended)
				{
					foreach (BuildingLogistics dest in planetDestinationsToClear)
					{
						// Requests are matched by the destination's building, not by its logistics
						// component.
						transportManagerExtended.CancelRequestsWithDestination(dest.building);
					}
				}
			}
		}

		private void DisableRecipeUsers()
		{
			foreach (RecipeUser recipeUser in settlement.buildings.recipeUsers)
			{
				recipeUser.building.SetStateFlag(BuildingStateFlags.UserEnabled, false);
			}
		}

		private void ClearAllContracts()
		{
			ISettlementContractsManager contracts = settlement.contracts;
			// A pending offered contract is rejected first; then the local player's active
			// contracts issued by this settlement are cleared, and any advancement in progress is
			// cancelled.
			if (contracts.hasContract)
			{
				contracts.RejectContract();
			}

			foreach (Contract activeContract in Player.localPlayer.Get<IContractsAgent>().activeContracts)
			{
				if (activeContract.issuer.Equals(settlement))
				{
					activeContract.ClearContract();
				}
			}

			settlement.advancement.CancelAdvancement();
		}

		private void KillAllBuildings()
		{
			// Only buildings with an IKillable component are killed; the rest are left as they
			// are.
			settlement.buildings.ForEach(building =>
			{
				building.GetComponent<IKillable>()?.Kill();
			});
		}
	}

	/// <summary>
	/// Growth has two stages: consumed products raise a desired population, and the actual
	/// population follows it only as far as living house capacity allows. Both values are capped at
	/// the next tier's threshold.
	/// </summary>
	[SavegameEntityComponent]
	public class SettlementGrowth : SettlementBehaviour, ISettlementGrowth
	{
		[SavegameSerialized]
		private int _desiredPopulation;

		[SavegameSerialized]
		private int _consumedProducts;

		/// <summary>
		/// Maps tier id to a population threshold drawn once from each tier's range; it is saved,
		/// so the thresholds stay fixed for this settlement.
		/// </summary>
		[SavegameSerialized]
		private Dictionary<int, int> _tierToPopulationLimit;

		/// <summary>
		/// The threshold of the next tier. At the top tier, which has no next tier, it is the
		/// current population, so the limit always counts as reached there.
		/// </summary>
		public int populationLimit
		{
			get
			{
				if (!settlement.tier.nextTier)
				{
					return settlement.population;
				}
				return GetTierThreshold(settlement.tier.nextTier);
			}
		}

		public bool populationLimitReached => settlement.population >= populationLimit;

		/// <summary>
		/// Walks the tiers in id order and stops at the first tier whose next tier's threshold is
		/// above the population, or at the top tier. Example: thresholds of 500 for tier 2 and 2000
		/// for tier 3 with a population of 800 give tier 2.
		/// </summary>
		public SettlementTier GetTierForCurrentPopulation()
		{
			// Ensures the thresholds exist, since OnWorldBecameReady draws them only for new
			// games.
			InitializeTierThresholds();

			SettlementTier result = null;
			foreach (SettlementTier tier in SettlementTier.sortedTiers)
			{
				result = tier;

				if (!tier.nextTier)
				{
					break;
				}

				if (settlement.population < GetTierThreshold(tier.nextTier))
				{
					break;
				}
			}
			if (!result)
			{
				Debug.LogError($"Could not find tier for settlement {settlement.settlementName} with population {settlement.population}!");
			}
			return result;
		}

		public int GetTierThreshold(SettlementTier tier)
		{
			// A tier with no drawn threshold returns int.MaxValue, which makes it unreachable.
			if (_tierToPopulationLimit.TryGetValue(tier.tierId, out int population))
			{
				return population;
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Totals every consumed amount, may start an advancement, then grows once per product; it
		/// returns true in every case.
		/// </summary>
		public bool TryGrow(Dictionary<ProductDefinition, int> consumedProducts)
		{
			_consumedProducts = 0;
			foreach (KeyValuePair<ProductDefinition, int> pair in consumedProducts)
			{
				_consumedProducts += pair.Value;
			}

			// An advancement starts only when growth is blocked, the limit is reached, the
			// settlement can advance and someone holds the region's permit; that permit owner
			// becomes the sponsor.
			if (!CanGrow(_consumedProducts) && populationLimitReached && settlement.advancement.canAdvance && ManagerBehaviour<PermitManager>.instance.IsPermitTaken(settlement.region))
			{
				settlement.advancement.StartAdvancement(ManagerBehaviour<PermitManager>.instance.GetPermitOwner(settlement.region));
			}

			foreach (KeyValuePair<ProductDefinition, int> pair in consumedProducts)
			{
				GrowPopulation(pair.Value, pair.Key);
			}
			return true;
		}

		public bool CanGrow(int consumedProductCount)
		{
			// Needs a live settlement, an advancement that allows growth, a consumption total at
			// or above the growth threshold, and room below the limit.
			return !settlement.isDead && settlement.advancement.canGrow && consumedProductCount >= config.growth.growthThreshold && !populationLimitReached;
		}

		public bool IsGrowing()
		{
			return _consumedProducts >= config.growth.growthThreshold;
		}

		public bool IsProspering()
		{
			return _consumedProducts >= config.growth.prosperityThreshold;
		}

		public bool IsWaitingForSponsor()
		{
			// Same conditions as the advancement in TryGrow, except that nobody holds the region's
			// permit.
			return populationLimitReached && settlement.advancement.canAdvance && !ManagerBehaviour<PermitManager>.instance.IsPermitTaken(settlement.region);
		}

		public int GetNeededResidentialBuildings()
		{
			int estimatedCapactity = settlement.type.GetAverageHouseCapacity(settlement.tier);
			// Example: desired 3000, capacity 2000 and an average house of 400 give ceil(1000/400)
			// = 3 houses; surplus capacity gives 0.
			return Mathf.Max(Mathf.CeilToInt((_desiredPopulation - GetPopulationCapacity()) / (float)estimatedCapactity), 0);
		}

		private int GetPopulationCapacity()
		{
			int capacity = 0;
			foreach (ResidentialBuilding house in settlement.buildings.houses)
			{
				if (!house.isDead)
				{
					capacity += house.capacity;
				}
			}
			// Counts only living houses and caps the total at the population limit.
			return Mathf.Clamp(capacity, 0, populationLimit);
		}

		private void GrowPopulation(int consumedProduct, ProductDefinition productDefinition)
		{
			// While the population still lags behind the desired value, new consumption adds
			// nothing.
			if (_desiredPopulation > settlement.population)
			{
				return;
			}

			int minGrowthPerProduct = config.growth.minGrowthPerConsumedProduct;
			int maxGrowthPerProduct = config.growth.maxGrowthPerConsumedProduct;
			// A random growth per product in [min, max] (Next's upper bound is exclusive, hence
			// the +1) is scaled by the category multiplier and rounded, then multiplied by the
			// consumed count capped at maxProductsAffectingGrowth. Example: a roll of 3, a
			// multiplier of 2 and 10 consumed with a cap of 4 give 6 * 4 = 24.
			int product = Mathf.RoundToInt(ManagerBehaviour<World>.instance.deterministicRandom.Next(minGrowthPerProduct, maxGrowthPerProduct + 1) * productDefinition.productCategory.growthMultiplier) * Mathf.Min(consumedProduct, config.growth.maxProductsAffectingGrowth);
			// The desired value is measured from the current population, not from the previous
			// desired value.
			_desiredPopulation = Mathf.Clamp(settlement.population + product, 0, populationLimit);

			UpdatePopulation();
		}

		public void ChangePopulation(int amount)
		{
			// Both values move by the same amount, each clamped into 0 to the limit.
			settlement.population = Mathf.Clamp(settlement.population + amount, 0, populationLimit);
			_desiredPopulation = Mathf.Clamp(_desiredPopulation + amount, 0, populationLimit);
		}

		private void UpdatePopulation()
		{
			if (settlement.population >= _desiredPopulation)
			{
				return;
			}
			// The population jumps to the desired value but no higher than living house capacity.
			// For example, desired 1200 with capacity 1000 sets 1000, and the rest waits until
			// OnBuilt sees a new house.
			int capacity = Mathf.Clamp(_desiredPopulation, 0, GetPopulationCapacity());
			if (settlement.population != capacity)
			{
				settlement.population = capacity;
			}
		}

		private void OnBuilt(BuildingQueueRequestHandledDelegateArgs args)
		{
			// Failed requests and buildings that are not houses are ignored; a new house can raise
			// capacity, so the population is evaluated again.
			if (args.state == BuildingQueueRequestState.FAILED || args.building.house == null)
			{
				return;
			}
			UpdatePopulation();
		}

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			// On load, the population is clamped to the limit and the desired value is reset to
			// match it, keeping the saved thresholds; new games draw thresholds instead.
			settlement.buildingQueue.requestHandled += OnBuilt;
			if (isLoadedFromSavegame)
			{
				settlement.population = Mathf.Clamp(settlement.population, 0, populationLimit);
				_desiredPopulation = settlement.population;
				return;
			}
			InitializeTierThresholds();
		}

		private void InitializeTierThresholds()
		{
			// Thresholds are drawn only when none exist, so saved ones survive.
			if (_tierToPopulationLimit != null && _tierToPopulationLimit.Count > 0)
			{
				return;
			}
			_tierToPopulationLimit = new Dictionary<int, int>();
			foreach (SettlementTier settlementTier in GameData.instance.GetAssetsRO(typeof(SettlementTier)))
			{
				_tierToPopulationLimit[settlementTier.tierId] = settlementTier.threshold.RandomInRange(true);
			}
		}

		/// <summary>
		/// Inspector context-menu helper that raises only the desired value; the population follows
		/// the next time UpdatePopulation runs.
		/// </summary>
		[ContextMenu("Grow By 100k People")]
		private void ForceGrowth()
		{
			_desiredPopulation += 100000;
			_desiredPopulation = Mathf.Clamp(_desiredPopulation, 0, populationLimit);
		}
	}

	/// <summary>
	/// Keeps every created settlement and builds the urban-area bitmap once the world is ready. For
	/// new games it also runs the build passes, then raises initialBuildCompleted.
	/// </summary>
	[SavegameManagerObject(queue = 95)]
	public class SettlementManager : ManagerBehaviour<SettlementManager>, ILateWorldReadyListener
	{
		public bool debugDisableInitialBuild;

		[SerializeField]
		private SettlementConfig _config;

		[SavegameSerialized]
		private bool _productionEnabled;

		private NBitDataMap _urbanArea;

		public event System.Action<bool> initialBuildCompleted;

		public SettlementConfig config => _config;

		public List<SettlementBase> settlements { get; } = new List<SettlementBase>();

		public int settlementCount => settlements.Count;

		public bool productionEnabled
		{
			get
			{
				return _productionEnabled;
			}
			set
			{
				_productionEnabled = value;
			}
		}

		/// <summary>
		/// True only outside the tutorial, outside a scenario unless it is being edited, and
		/// outside the demo build.
		/// </summary>
		private bool performInitialBuild
		{
			get
			{
				if (!ManagerBehaviour<TutorialManager>.instance.isTutorialActive)
				{
					if (!ManagerBehaviour<ScenarioManager>.instance.hasScenario || ManagerBehaviour<ScenarioManager>.instance.isEditing)
					{
						return !GameVersion.Get().demo;
					}
					return false;
				}
				return false;
			}
		}

		public SettlementBase CreateSettlement(string settlementName, SettlementType settlementType, int population, Region region, SettlementConfig config)
		{
			// Name, type, region and a positive population are required; a null config only logs a
			// warning and falls back to the manager's own config.
			if (string.IsNullOrEmpty(settlementName))
			{
				throw new System.ArgumentNullException("settlementName");
			}
			if (!settlementType)
			{
				throw new System.ArgumentNullException("settlementType");
			}
			if (population <= 0)
			{
				throw new System.ArgumentOutOfRangeException("population");
			}
			if (!region)
			{
				throw new System.ArgumentNullException("region");
			}
			if (config == null)
			{
				Debug.LogWarningFormat("Could not find config that supports settlement type {0}, reverting to global", settlementType.name);
			}
			int uniqueActorId = ManagerBehaviour<ActorManager>.instance.GetUniqueActorId();
			// The id is requested here and passed on, so Create does not request another; the
			// prefab always comes from the manager's config, not the config passed in.
			SettlementBase settlementBase = SettlementBase.Create(this.config.settlementPrefab, uniqueActorId);
			settlementBase.Initialize(settlementName, settlementType, population, region, config ?? _config);
			return settlementBase;
		}

		public bool IsUrbanArea(int tile)
		{
			// Before the bitmap is built, every tile reads as not urban.
			return _urbanArea?.Get(tile) ?? false;
		}

		public void Add(SettlementBase settlement)
		{
			if (!settlement)
			{
				throw new System.ArgumentNullException("settlement");
			}
			settlements.Add(settlement);
		}

		public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Urban tiles are marked for loads and new games alike, but the build passes run only
			// for new games; listeners are told whether the world came from a save.
			InitializeUrbanAreaBitmap();
			if (!isLoadedFromSavegame)
			{
				PerformInitialBuild();
			}
			if (this.initialBuildCompleted != null)
			{
				this.initialBuildCompleted(isLoadedFromSavegame);
			}
		}

		private void InitializeUrbanAreaBitmap()
		{
			ConnectivityNetworkLayer network = ConnectivityNetworks.Road.realityLayer;
			_urbanArea = new NBitDataMap(1);
			foreach (SettlementBase settlement in settlements)
			{
				Int2 coords = Tile.GetCoordinates(settlement.region.center);
				int urbanAreaRadius = settlement.config.urbanArea.urbanAreaRadius;
				// A squared radius lets distances be compared without a square root; the test is
				// strictly less-than, so with radius 10 a tile at distance exactly 10 is left out.
				int MaxDist = urbanAreaRadius * urbanAreaRadius;
				for (int dx = -1 * urbanAreaRadius; dx <= urbanAreaRadius; dx++)
				{
					for (int dy = -1 * urbanAreaRadius; dy <= urbanAreaRadius; dy++)
					{
						int i = Tile.GetIndex(coords.x + dx, coords.y + dy);
						if (!(!Tile.IsValid(i) || Tile.DistanceSq(i, settlement.region.center) >= MaxDist))
						{
							_urbanArea.Set(i, 0, true);
							// If the road-network update fails for one tile, the error is logged
							// and the loop carries on with the remaining tiles.
							try
							{
								network.UpdateTile(i, true);
							} catch (System.Exception e)
							{
								Debug.LogError($"Exception thrown while updating tile in urban area init! Tile: {i}.");
								Debug.LogException(e);
							}					
						}
					}
				}
			}
		}

		private void PerformInitialBuild()
		{
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
			debugDisableInitialBuild = false;
			// The initial pass can be skipped, but the post-initial pass below runs on every
			// settlement regardless.
			if (performInitialBuild && !debugDisableInitialBuild)
			{
				stopwatch.Start();
				foreach (SettlementBase settlement in settlements)
				{
					settlement.PerformInitialBuild();
				}
				stopwatch.Stop();
				Debug.Log($"Initial build of settlements took {stopwatch.Elapsed.TotalSeconds:0.000} seconds.");
			}
			// Restart zeroes the watch, so the second log covers only the post-initial pass.
			stopwatch.Restart();
			foreach (SettlementBase settlement in settlements)
			{
				settlement.PerformPostInitialBuild();
			}
			stopwatch.Stop();
			Debug.Log($"Post initial build took {stopwatch.Elapsed.TotalSeconds:0.000} seconds.");
		}
	}

	/// <summary>
	/// Builds names from a character Markov chain trained on trainingNames; each state is the last
	/// characters up to 'order', and '\0' marks the end of a name.
	/// </summary>
	[CreateAssetMenu(fileName = "New Settlemen Name Generator", menuName = "Rise of Industry/Settlements/Settlemen Name Generator")]
	public class SettlementNameGenerator : ScriptableObject
	{
		/// <summary>
		/// Weighted counts of the characters that followed one context; the '\0' entry counts how
		/// often that context ended a name.
		/// </summary>
		private class MarkovNode
		{
			private Dictionary<char, int> weights;

			private int weightSum;

			public MarkovNode()
			{
				weights = new Dictionary<char, int>();
				// The end marker always exists, starting at weight 0, so Next and IsEnd can read
				// it without checking for the key.
				weights['\0'] = 0;
				weightSum = 0;
			}

			public void Add(int w, char c)
			{
				if (!weights.ContainsKey(c))
				{
					weights[c] = 0;
				}
				weights[c] += w;
				weightSum += w;
			}

			public void Add(char c)
			{
				if (!weights.ContainsKey(c))
				{
					weights[c] = 0;
				}
				weights[c]++;
				weightSum++;
			}

			public char Next(bool canEnd = true)
			{
				System.Random random = ManagerBehaviour<World>.instance.deterministicRandom;
				// When ending is not allowed, the roll excludes the end marker's weight and the
				// loop skips that entry. Example: with weights end=1, a=2, b=1 enumerated in that
				// order, roll 0 gives end, 1-2 give a and 3 gives b; with canEnd false the roll is
				// 0-2 and gives a or b.
				int roll = (canEnd ? random.Next(weightSum) : random.Next(weightSum - weights['\0']));
				int cumulativeWeight = 0;
				foreach (KeyValuePair<char, int> weight in weights)
				{
					if (canEnd || weight.Key != '\0')
					{
						cumulativeWeight += weight.Value;
						if (roll < cumulativeWeight)
						{
							return weight.Key;
						}
					}
				}
				// Reached only if no cumulative weight exceeds the roll; returning the end marker
				// stops generation.
				Debug.LogError("Markov chain broke");
				return '\0';
			}

			public bool IsEnd()
			{
				return weights['\0'] > 0;
			}
		}

		public string[] trainingNames;

		public int order;

		public int minLength;

		public int hardMaxLength;

		/// <summary>
		/// hardMaxLength stops generation outright; beyond softMaxLength, generation stops as soon
		/// as the current context has ever ended a name.
		/// </summary>
		public int softMaxLength;

		public string[] forbiddenPhrases;

		public string[] forbiddenLastWords;

		private Dictionary<string, MarkovNode> markov;

		public string language = "en-US";

		private System.Globalization.TextInfo textInfo;

		public void Init()
		{
			textInfo = new System.Globalization.CultureInfo(language, false).TextInfo;
			markov = new Dictionary<string, MarkovNode>();
			string key;
			foreach (string trainingName in trainingNames)
			{
				key = "";
				for (int j = 0; j < trainingName.Length; j++)
				{
					// The context for position j is up to 'order' characters before it. With order
					// 2 and "Oakton", j=0 uses "", j=1 uses "O" and j=3 uses "ak".
					key = trainingName.Substring(Mathf.Max(j - order, 0), System.Math.Min(j, order));
					if (!markov.ContainsKey(key))
					{
						markov[key] = new MarkovNode();
					}
					markov[key].Add(trainingName[j]);
				}
				// After the last character, the final context records an end, so generated names
				// can finish there.
				key = trainingName.Substring(Mathf.Max(trainingName.Length - order, 0), System.Math.Min(trainingName.Length, order));
				if (!markov.ContainsKey(key))
				{
					markov[key] = new MarkovNode();
				}
				markov[key].Add('\0');
			}
		}

		public string Generate()
		{
			// Trains on first use; Init also builds the TextInfo that the title-casing at the end
			// needs.
			if (markov == null)
			{
				Init();
			}
			string context = "";
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			while (true)
			{
				// Stops on an unseen context, at hardMaxLength, or beyond softMaxLength where this
				// context has ended a name.
				if (!markov.ContainsKey(context) || stringBuilder.Length >= hardMaxLength || (stringBuilder.Length >= softMaxLength && markov[context].IsEnd()))
				{
					break;
				}
				// Ending is not allowed until there are at least minLength characters.
				char c = markov[context].Next(stringBuilder.Length >= minLength);
				if (c == '\0')
				{
					break;
				}
				stringBuilder.Append(c);
				context = stringBuilder.ToString().Substring(Mathf.Max(stringBuilder.Length - order, 0), System.Math.Min(stringBuilder.Length, order));
			}
			// A name cut at the hard limit whose second-to-last character is a space loses both
			// the space and the single letter after it.
			if (stringBuilder.Length >= hardMaxLength && stringBuilder[stringBuilder.Length - 2] == ' ')
			{
				stringBuilder.Remove(stringBuilder.Length - 2, 2);
			}
			string generatedName = stringBuilder.ToString();
			string lowerString = generatedName.ToLower();
			string lastWord = lowerString.Split(' ').Last();
			// A name that contains a forbidden phrase, or whose last word is forbidden, is
			// discarded and generated again by recursion.
			if (Utils.Any(forbiddenPhrases, (string p)=> lowerString.Contains(p)) || forbiddenLastWords.Contains(lastWord))
			{
				generatedName = Generate();
			}
			return textInfo.ToTitleCase(generatedName);
		}
	}

	/// <summary>
	/// Each query sums the same query over the settlement's current shops, so with no shops every
	/// result is 0.
	/// </summary>
	public class SettlementProductStatistics : SettlementBehaviour
	{
		private List<Shop> shops => settlement.buildings.shops;

		public int GetDemand(ProductDefinition product, IActor actor)
		{
			int demand = 0;
			foreach (Shop shop in shops)
			{
				demand += shop.GetDemand(product, actor);
			}
			return demand;
		}

		public int GetSoldCount(ProductDefinition product, GamePeriod period, IActor actor)
		{
			int soldCount = 0;
			foreach (Shop shop in shops)
			{
				soldCount += shop.GetSoldCount(actor, product, period);
			}
			return soldCount;
		}

		public int GetSoldCount(ProductDefinition product, GamePeriod period)
		{
			int soldCount = 0;
			foreach (Shop shop in shops)
			{
				soldCount += shop.GetSoldCount(product, period);
			}
			return soldCount;
		}

		public int GetSoldCount(ProductDefinition product, GameDate from, GameDate to, IActor actor)
		{
			int soldCount = 0;
			foreach (Shop shop in shops)
			{
				soldCount += shop.GetSoldCount(actor, product, from, to);
			}
			return soldCount;
		}

		public int GetSoldCount(ProductDefinition product, GameDate from, GameDate to)
		{
			int soldCount = 0;
			foreach (Shop shop in shops)
			{
				soldCount += shop.GetSoldCount(product, from, to);
			}
			return soldCount;
		}

		public int GetSalesFigures(ProductDefinition product, GameDate from, GameDate to, IActor actor)
		{
			int salesFigures = 0;
			foreach (Shop shop in shops)
			{
				salesFigures += shop.GetSalesFigures(actor, product, from, to);
			}
			return salesFigures;
		}

		public int GetStoredCount(ProductDefinition product)
		{
			int storedCount = 0;
			foreach (Shop shop in shops)
			{
				storedCount += shop.storage.Count(product);
			}
			return storedCount;
		}
	}

	/// <summary>
	/// On game-data load, all tiers are sorted by tierId and linked into a previous/next chain,
	/// which growth and the ambiance lookup walk.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Settlements/SettlementTier")]
	[SavegameGameDataObject(gameDataType = "settlementTiers")]
	public class SettlementTier : ScriptableObject, IPreGameDataLoadedListener, IGameDataLoadedListener
	{
		private static List<SettlementTier> _sortedTiers;

		[System.Serializable]
		public class RandomProductAmount
		{
			[GameDataObjectProperty(typeof(ProductDefinition), null)]
			public ProductDefinition product;

			public RangedInt amountRange;
		}

		[System.Serializable]
		public class AmbianceSoundEntry
		{
			[GameDataObjectProperty()]
			public SettlementType settlementType;

			[GameDataObjectProperty()]
			public AudioEvent audioEvent;
		}
		public string tierName;

		public int tierId;

		public int placedShopsCount = 1;

		public RandomProductAmount[] neededProducts;

		public int houseCapacityPerTile = 1000;

		[FormerlySerializedAs("efficincy")]
		public float efficiency = 1f;

		public RangedInt threshold;

		public List<AmbianceSoundEntry> ambianceSoundConfig;

		public SettlementTier nextTier { get; private set; }

		public SettlementTier previousTier { get; private set; }

		public static ReadOnlyList<SettlementTier> sortedTiers => new ReadOnlyList<SettlementTier>(_sortedTiers);

		/// <summary>
		/// Clears the shared sorted list and this tier's links, so the next load builds them again.
		/// </summary>
		public void OnPreGameDataLoaded()
		{
			_sortedTiers = null;
			nextTier = null;
			previousTier = null;
		}

		public void OnGameDataLoaded()
		{
			// Only the first tier to get the callback builds the list and links every tier; later
			// tiers find the list non-null and skip.
			if (_sortedTiers == null)
			{
				_sortedTiers = new List<SettlementTier>();
				GameData.instance.GetAssets(_sortedTiers);
				_sortedTiers.Sort((SettlementTier tier, SettlementTier otherTier) => tier.tierId.CompareTo(otherTier.tierId));
				// The last tier keeps a null nextTier, which growth treats as the top tier.
				for (int ii = 0;ii < _sortedTiers.Count - 1;ii++)
				{
					SettlementTier current = _sortedTiers[ii];
					SettlementTier next = _sortedTiers[ii + 1];
					current.nextTier = next;
					next.previousTier = current;
				}
				return;
			}
		}

		public AudioEvent GetAmbianceSound(SettlementType settlementType)
		{
			AudioEvent ambianceSound = GetAmbianceSoundForType(settlementType);

			if (ambianceSound != null)
			{
				return ambianceSound;
			}

			// Our tier doesn't have a special sound for this settlement type, check backwards
			if (previousTier != null)
			{
				return previousTier.GetAmbianceSound(settlementType);
			}

			// No tier ran out, just return default fallback
			return settlementType.fallbackAmbianceSound;
		}

		private AudioEvent GetAmbianceSoundForType(SettlementType settlementType)
		{
			// The first entry that matches the type wins.
			foreach (AmbianceSoundEntry entry in ambianceSoundConfig)
			{
				if (entry.settlementType == settlementType)
				{
					return entry.audioEvent;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Hands back the same assigned object for the prefab, the savegame prefab and the runtime
	/// instance, so no separate instance is made here.
	/// </summary>
	[SavegameEntityComponent]
	public class DecorationVisualization : UrbanBuildingVisualization
	{
		public GameObject visualization;

		protected override GameObject GetVisualizationPrefab()
		{
			return visualization;
		}

		protected override GameObject GetSavegameVisualizationPrefab()
		{
			return visualization;
		}

		protected override GameObject GetVisualizationRuntimeInstance(GameObject visualizationPrefab)
		{
			return visualization;
		}
	}
}
