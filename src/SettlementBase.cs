/*
 * Abstract base for settlement actors. Its saved fields hold the name, type, population, region,
 * tier and config. Subclasses supply initialization, loan terms, the two initial build passes and
 * the placement context. Instances come from the static Create, which clones a prefab, gives it an
 * actor id and registers it with both the settlement and actor managers. The collaborator
 * properties (advancement, growth, contracts and the rest) have protected setters for subclasses
 * to fill.
 */
using System.Collections.Generic;
using Eco.Economy;
using UnityEngine;

namespace BelnoTor
{
	[SavegameEntityObject]
	public abstract class SettlementBase : Actor, IKillable
	{
		[SavegameSerialized(isGameDataEntity = true)]
		protected SettlementConfig _config;

		[SavegameSerialized]
		protected string _settlementName;

		[SavegameSerialized(isGameDataEntity = true)]
		protected SettlementType _type;

		[SavegameSerialized]
		protected int _population;

		[SavegameSerialized]
		protected bool _isDead;

		[SavegameSerialized]
		protected Region _region;

		[SavegameSerialized]
		protected SettlementTier _tier;

		private PlacementContext _placementContext;

		public virtual string settlementName => _settlementName;

		public virtual SettlementTier tier
		{
			get
			{
				return _tier;
			}
			set
			{
				_tier = value;
			}
		}

		public virtual SettlementType type => _type;

		public virtual SettlementConfig config => _config;

		public virtual int population
		{
			get
			{
				return _population;
			}
			set
			{
				_population = value;
			}
		}

		public virtual Region region => _region;

		/// <summary>
		/// The cast holds because InitializeBuildingCollection below returns a
		/// SettlementBuildingCollection.
		/// </summary>
		public SettlementBuildingCollection buildings => (SettlementBuildingCollection)_buildings;

		public virtual SettlementAdvancement advancement { get; protected set; }

		public virtual ActorBuildingQueue buildingQueue { get; protected set; }

		public virtual ISettlementUrbanPlanner urbanPlanner { get; protected set; }

		public virtual ISettlementGrowth growth { get; protected set; }

		public virtual ISettlementNeedsFulfiller needsFulfiller { get; protected set; }

		public virtual SettlementProductStatistics productStatistics { get; protected set; }

		public virtual ISettlementContractsManager contracts { get; protected set; }

		/// <summary>
		/// Built on first read through the subclass's CreatePlacementContext and cached afterwards;
		/// the field carries no save attribute.
		/// </summary>
		public PlacementContext placementContext
		{
			get
			{
				if (_placementContext == null)
				{
					_placementContext = CreatePlacementContext();
				}
				return _placementContext;
			}
		}

		[SavegameEntityConstructor]
		public static SettlementBase Create(SettlementBase prefab, int id = -1)
		{
			// A negative id (the default -1) asks the actor manager for a fresh id; zero or above
			// is kept as given.
			id = ((id >= 0) ? id : ManagerBehaviour<ActorManager>.instance.GetUniqueActorId());
			SettlementBase settlementBase = Object.Instantiate(prefab);
			settlementBase.Construct(prefab, id);
			ManagerBehaviour<SettlementManager>.instance.Add(settlementBase);
			ManagerBehaviour<ActorManager>.instance.RegisterActor(settlementBase);
			return settlementBase;
		}

		public abstract void Initialize(string settlementName, SettlementType type, int population, Region region, SettlementConfig config);

		public abstract float GetLoanAmount(IActor actor);

		public abstract float GetLoanApr(IActor actor, int duration);

		public abstract int GetLoanDuration(IActor actor);

		protected override IActorBuildingCollection InitializeBuildingCollection()
		{
			return new SettlementBuildingCollection();
		}

		public abstract void PerformInitialBuild();

		public abstract void PerformPostInitialBuild();

		protected virtual void Construct(SettlementBase prefab, int id)
		{
			this.id = id;
			// Stores the prefab identifier and id as constructor parameters, matching Create's two
			// arguments.
			_constructorParameters = new object[2]
			{
				SavegamePrefabIdentifier.Create(prefab),
				id
			};
		}

		protected abstract PlacementContext CreatePlacementContext();

		public virtual float GetDemandMultiplier()
		{
			// Dead settlements report zero demand and live ones report 1.
			return isDead ? 0 : 1;
		}

		public bool isDead
		{
			get
			{
				return _isDead;
			}
			set
			{
				_isDead = value;
			}
		}

		public override void Kill()
		{
			// One pooled list is reused for every building and handed back to the pool after the
			// loop.
			List<IKillable> list = ListPool<IKillable>.Get();
			foreach (Building building in buildings)
			{
				list.Clear();
				building.GetComponentsInChildren(list);
				foreach (IKillable item in list)
				{
					item.Kill();
				}
			}
			ListPool<IKillable>.Return(list);
		}
		public void Resurrect() { }

		public bool IsWithinUrbanArea(int tile)
		{
			Building regionalBuilding = region.regionalBuilding;
			// Without a regional building, no tile counts as urban.
			if (!regionalBuilding)
			{
				return false;
			}
			int urbanAreaRadius = config.urbanArea.urbanAreaRadius;
			// Distance is rounded up before the comparison, so with radius 3 a tile 3.2 away
			// counts as 4 and falls outside.
			return Mathf.CeilToInt(Tile.Distance(tile, regionalBuilding.tile)) <= urbanAreaRadius;
		}
	}
}
