using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A town living in a region: its parts are components on its game object, found when it
	/// wakes; it lends money on the loan terms set on its prefab.
	/// </summary>
	public class Settlement : SettlementBase
	{
		public float loanAmount;
		public float loanApr;
		public int loanDuration;

		private readonly HashSet<int> _importantTiles = new HashSet<int>();

		/// <summary>
		/// Finds its parts, for a new settlement and for one a savegame makes again.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			advancement = GetComponentInChildren<SettlementAdvancement>();
			buildingQueue = GetComponentInChildren<ActorBuildingQueue>();
			urbanPlanner = GetComponentInChildren<ISettlementUrbanPlanner>();
			growth = GetComponentInChildren<ISettlementGrowth>();
			needsFulfiller = GetComponentInChildren<ISettlementNeedsFulfiller>();
			productStatistics = GetComponentInChildren<SettlementProductStatistics>();
			contracts = GetComponentInChildren<ISettlementContractsManager>();
		}

		public override void Initialize(string settlementName, SettlementType type, int population, Region region, SettlementConfig config)
		{
			_settlementName = settlementName;
			_type = type;
			_population = population;
			_region = region;
			_config = config;
			actorName = settlementName;
			name = settlementName;
			region.settlement = this;

			// A new settlement starts at the lowest tier.
			if (!_tier)
			{
				foreach (SettlementTier tier in GameData.instance.GetAssets<SettlementTier>())
				{
					if (!_tier || tier.tierId < _tier.tierId)
					{
						_tier = tier;
					}
				}
			}
		}

		/// <summary>
		/// Builds the town centre at the region's centre when the region has no regional building
		/// yet, then lets every initial build participant request its buildings, lowest priority
		/// value first.
		/// </summary>
		public override void PerformInitialBuild()
		{
			if (!region.regionalBuilding && type.townCenterPrefab)
			{
				Tile.GetCoordinates(region.center, out int x, out int y);
				region.regionalBuilding = Building.Create(type.townCenterPrefab, x, y, Direction.South, this, null);
			}

			var participants = new List<IInitialBuildParticipant>(GetComponentsInChildren<IInitialBuildParticipant>());
			participants.Sort((a, b) => a.priority.CompareTo(b.priority));
			foreach (IInitialBuildParticipant participant in participants)
			{
				participant.PerformInitialBuild(buildingQueue);
			}
		}

		public override void PerformPostInitialBuild()
		{
			foreach (IPostInitialBuildParticipant participant in GetComponentsInChildren<IPostInitialBuildParticipant>())
			{
				participant.OnInitialBuildCompleted();
			}
		}

		public override float GetLoanAmount(IActor actor)
		{
			return loanAmount;
		}

		public override float GetLoanApr(IActor actor, int duration)
		{
			return loanApr;
		}

		public override int GetLoanDuration(IActor actor)
		{
			return loanDuration;
		}

		/// <summary>
		/// Marks road tiles the settlement's blocks rely on; they can't be demolished.
		/// </summary>
		public void MakeTilesImportant(IEnumerable<int> tiles)
		{
			_importantTiles.UnionWith(tiles);
		}

		public override bool CanDemolishNetwork(IActor actor, ConnectivityNetwork network, int tile)
		{
			return base.CanDemolishNetwork(actor, network, tile) && !_importantTiles.Contains(tile);
		}

		protected override PlacementContext CreatePlacementContext()
		{
			return new PlacementContext
			{
				owner = this,
				region = region,
				hub = region.regionalBuilding,
				connectionsTarget = region.center
			};
		}
	}
}
