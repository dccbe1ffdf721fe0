/*
 * Moves a settlement to its next tier through a saved three-state machine. GROW waits for
 * StartAdvancement. ACCEPT then offers one contract per product the next tier needs and may set a
 * deadline. An accepting actor moves it to DELIVER, where completed contracts drop out until none
 * remain and a shop is chosen. Advancing raises the tier, queues the chosen shop plus random
 * others, raises completion events, delays a sound and particle effect, and returns to GROW.
 * Cancelling returns to GROW early, and a passed deadline advances with a random shop when none
 * was chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[SavegameEntityComponent]
	public class SettlementAdvancement : SettlementBehaviour, IInitialBuildParticipant, IPostInitialBuildParticipant
	{
		public event Action<SettlementAdvancement> onAdvancementUpdated;

		public event Action<SettlementAdvancement> onAdvancementCompleted;

		/// <summary>
		/// Shown only when the local player holds the region's permit.
		/// </summary>
		public bool spawnGrowthIcon
		{
			get
			{
				return this._spawnGrowthIcon && ManagerBehaviour<PermitManager>.instance.GetPermitOwner(this.settlement.region, null) == Player.localPlayer;
			}
		}

		public bool canGrow
		{
			get
			{
				return this._currrentState.canGrow;
			}
		}

		public bool canAdvance
		{
			get
			{
				return !this.settlement.isDead && this.settlement.tier.nextTier != null;
			}
		}

		public IReadOnlyList<AdvancementContract> contracts
		{
			get
			{
				return this._contracts;
			}
		}

		public List<Shop> possibleShops
		{
			get
			{
				return this._possibleShops;
			}
		}

		/// <summary>
		/// _selectedShop stores the saved Building, and the Shop component is resolved lazily
		/// through _selectedShopRef. That reference is cleared whenever the building changes, so it
		/// never returns an old component. ReferenceEquals checks the C# reference itself rather
		/// than Unity's overloaded null test.
		/// </summary>
		public Shop selectedShop
		{
			get
			{
				if (!object.ReferenceEquals(this._selectedShop, null))
				{
					return this._selectedShopRef.Get(this._selectedShop);
				}
				return null;
			}
		}

		public bool isAdvancing
		{
			get
			{
				return this._currrentState.state == SettlementAdvancement.State.DELIVER;
			}
		}

		public bool canAccept
		{
			get
			{
				return this._currrentState.state == SettlementAdvancement.State.ACCEPT;
			}
		}

		/// <summary>
		/// Starts from the settlement type's shops for the tier, reusing preAlloc when given. It
		/// then drops every shop whose building the settlement already has or has queued. Walking
		/// backwards keeps RemoveAt from skipping the next entry.
		/// </summary>
		private List<Shop> GetPossibleShops(SettlementTier tier, List<Shop> preAlloc = null)
		{
			List<Shop> list = this.settlement.type.GetShops(tier, preAlloc);
			for (int i = list.Count - 1; i >= 0; i--)
			{
				Building building = list[i].building;
				if (this.settlement.buildings.Filter(building).Count > 0 || this.settlement.buildingQueue.HasRequestForBuilding(building))
				{
					list.RemoveAt(i);
				}
			}
			return list;
		}

		/// <summary>
		/// With an actor, the new contracts are accepted at once and the machine goes straight to
		/// DELIVER. If GrowState declined to start, the state is still GROW, whose
		/// AcceptAdvancement does nothing.
		/// </summary>
		public void StartAdvancement(IActor actor = null)
		{
			this._currrentState.StartAdvancement(this);
			if (actor != null)
			{
				this._currrentState.AcceptAdvancement(this, actor);
			}
		}

		public void CancelAdvancement()
		{
			this._currrentState.Cancel(this);
		}

		public void UpdateContracts()
		{
			this._currrentState.UpdateContracts(this);
			Action<SettlementAdvancement> action = this.onAdvancementUpdated;
			if (action == null)
			{
				return;
			}
			action(this);
		}

		public void AcceptAdvancement(IActor actor)
		{
			this._currrentState.AcceptAdvancement(this, actor);
		}

		public void SelectShop(Shop shop)
		{
			this._currrentState.SelectShop(this, shop);
		}

		/// <summary>
		/// The state handles the day first. If that finishes an advancement, the effect countdown
		/// it just set is decremented once in this same call, for example 30 to 29. A countdown of
		/// -1 means idle, and reaching 0 plays the effect.
		/// </summary>
		private void DayEnd(GameDate gameDate)
		{
			this._currrentState.DayEnd(this, gameDate);
			if (this._daysBeforeCompletionFx > 0)
			{
				this._daysBeforeCompletionFx--;
				if (this._daysBeforeCompletionFx == 0)
				{
					this.SpawnFx();
					return;
				}
			}
		}

		/// <summary>
		/// Finds the target state in _states by its enum, so _states must hold all three states.
		/// The stage-start event reports started as true only when entering ACCEPT.
		/// </summary>
		private void ChangeState(SettlementAdvancement.State state)
		{
			this._currrentState = this._states.Find((SettlementAdvancement.AdvanacementStateBase s) => s.state == state);
			this._currrentState.Initialize(this);
			Action<SettlementAdvancement> action = this.onAdvancementUpdated;
			if (action != null)
			{
				action(this);
			}
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent<SettlementAdvancementStageStartEvent>(new SettlementAdvancementStageStartEvent(this.settlement, state == SettlementAdvancement.State.ACCEPT));
		}

		/// <summary>
		/// An earlier completion event in the region is ended first. A new permanent one is raised
		/// only when the local player owns the region's permit. The effect countdown then starts
		/// from fxDelayInDays before listeners and the global dispatcher are told.
		/// </summary>
		private void OnAdvancementCompleted()
		{
			this.EndCurrentCompletionWorldEvent();
			if (ManagerBehaviour<PermitManager>.instance.GetPermitOwner(this.settlement.region, null) == Player.localPlayer)
			{
				WorldEventCreationParams fromPool = WorldEventCreationParams.GetFromPool();
				fromPool.region = this.settlement.region;
				fromPool.permanent = true;
				fromPool.forceEvent = true;
				ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(this.completedWorldEvent, Player.localPlayer.worldEvents, fromPool, null);
			}
			this._daysBeforeCompletionFx = this.fxDelayInDays;
			Action<SettlementAdvancement> action = this.onAdvancementCompleted;
			if (action != null)
			{
				action(this);
			}
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent<SettlementAdvancementCompletedEvent>(new SettlementAdvancementCompletedEvent(this));
		}

		/// <summary>
		/// Ends the completion world event when the effect plays at the town building. Setting -1
		/// stops both DayEnd and Update from playing it again.
		/// </summary>
		private void SpawnFx()
		{
			this.EndCurrentCompletionWorldEvent();
			Building regionalBuilding = this.settlement.region.regionalBuilding;
			if (regionalBuilding)
			{
				if (this.completedAudioEvent)
				{
					SoundManager.instance.PlayOneShot(this.completedAudioEvent, regionalBuilding.transform.position, GameOptions.soundEffectsValue, 0);
				}
				if (this.completedParticleSystem)
				{
					UnityEngine.Object.Instantiate<ParticleSystem>(this.completedParticleSystem, regionalBuilding.transform.position, this.completedParticleSystem.transform.localRotation);
				}
			}
			this._daysBeforeCompletionFx = -1;
		}

		/// <summary>
		/// With no owner under the full permit, or no world events, the null-conditional chain does
		/// nothing. Only completedWorldEvent instances in this settlement's region are ended.
		/// </summary>
		private void EndCurrentCompletionWorldEvent()
		{
			ManagerBehaviour<PermitManager>.instance.GetPermitOwner(this.settlement.region, ManagerBehaviour<PermitManager>.instance.fullPermit)?.worldEvents?.EndAllWithCondition((WorldEventBase x) => x.data == this.completedWorldEvent && x.region == this.settlement.region);
		}

		public int priority
		{
			get
			{
				return 200;
			}
		}

		/// <summary>
		/// Replays tiers in the order of sortedTiers and stops at the first tier whose id is above
		/// the settlement's. For each tier, up to placedShopsCount shops that are not present or
		/// queued are picked at random and queued. For example, a count of 3 with only two free
		/// shops queues both and moves on.
		/// </summary>
		public void PerformInitialBuild(ActorBuildingQueue buildingQueue)
		{
			List<Shop> list = ListPool<Shop>.Get();
			foreach (SettlementTier settlementTier in SettlementTier.sortedTiers)
			{
				if (settlementTier.tierId > this.settlement.tier.tierId)
				{
					break;
				}
				list = this.GetPossibleShops(settlementTier, list);
				for (int i = 0; i < settlementTier.placedShopsCount; i++)
				{
					if (list.Count == 0)
					{
						break;
					}
					Shop shop = Utils.RandomItemAndRemove<Shop>(list, true);
					this.settlement.buildingQueue.RequestBuilding(shop.building, this.settlement.placementContext, null);
				}
			}
			ListPool<Shop>.Return(list);
		}

		/// <summary>
		/// For a new settlement _currrentState stays null until this runs, so it must come before
		/// any call is forwarded to a state.
		/// </summary>
		public void OnInitialBuildCompleted()
		{
			this._states = new List<SettlementAdvancement.AdvanacementStateBase>();
			this._states.Add(new SettlementAdvancement.GrowState());
			this._states.Add(new SettlementAdvancement.DeliverState());
			this._states.Add(new SettlementAdvancement.AcceptState());
			this._currrentState = this._states[0];
			this._currrentState.Initialize(this);
		}

		/// <summary>
		/// DayEnd is hooked here and unhooked in OnDestroy. On a loaded game the saved state
		/// rebuilds its icons and the shop list, neither of which is saved.
		/// </summary>
		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			ManagerBehaviour<TimeManager>.instance.onDayEnd += this.DayEnd;
			if (isLoadedFromSavegame)
			{
				this._currrentState.OnLoadedFromSavegame(this);
			}
			this._worldReady = true;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= this.DayEnd;
			}
		}

		private void Update()
		{
			if (this._worldReady && this._daysBeforeCompletionFx > 0)
			{
				this.SpawnFxIfLookingAtTownCenter();
			}
		}

		/// <summary>
		/// Plays the effect early once the town building's viewport point is strictly inside the
		/// threshold rect. With the default rect that means x between 0.2 and 0.8 and y between 0.1
		/// and 0.9.
		/// </summary>
		private void SpawnFxIfLookingAtTownCenter()
		{
			Building regionalBuilding = this.settlement.region.regionalBuilding;
			Vector3 vector = ManagerBehaviour<CameraManager>.instance.targetCamera.WorldToViewportPoint(regionalBuilding.transform.position);
			if (vector.x > this.townCenterWithinScreenThreshold.xMin && vector.x < this.townCenterWithinScreenThreshold.xMax && vector.y > this.townCenterWithinScreenThreshold.yMin && vector.y < this.townCenterWithinScreenThreshold.yMax)
			{
				this.SpawnFx();
			}
		}

		public bool spawnContractIcons = true;

		[SerializeField]
		private bool _spawnGrowthIcon = true;

		public float payoutPriceMarkup;

		/// <summary>
		/// Deadline range in months, used only when the permit owner is not the local player.
		/// </summary>
		public RangedInt timeoutRange;

		public SettlementActionIcon contractIconPrefab;

		public SettlementActionIcon growthIconPrefab;

		public Rect townCenterWithinScreenThreshold = new Rect(0.2f, 0.1f, 0.6f, 0.8f);

		public int fxDelayInDays = 30;

		public ParticleSystem completedParticleSystem;

		public AudioEvent completedAudioEvent;

		[GameDataObjectProperty(typeof(StaticWorldEventData), null)]
		public StaticWorldEventData completedWorldEvent;

		private List<Shop> _possibleShops = new List<Shop>();

		[SavegameSerialized(isGameDataEntity = true)]
		private Building _selectedShop;

		private LazyComponentRef<Shop> _selectedShopRef;

		[SavegameSerialized]
		private List<SettlementAdvancement.AdvanacementStateBase> _states = new List<SettlementAdvancement.AdvanacementStateBase>();

		[SavegameSerialized]
		private SettlementAdvancement.AdvanacementStateBase _currrentState;

		[SavegameSerialized]
		private List<AdvancementContract> _contracts = new List<AdvancementContract>();

		/// <summary>
		/// GameDate.MIN_DATE means no deadline.
		/// </summary>
		[SavegameSerialized]
		private GameDate _timeoutDate = GameDate.MIN_DATE;

		/// <summary>
		/// -1 when no effect is pending; otherwise days until it plays.
		/// </summary>
		[SavegameSerialized]
		private int _daysBeforeCompletionFx = -1;

		private bool _worldReady;

		/// <summary>
		/// Each virtual hook does nothing unless overridden, so forwarding an action to a state
		/// that ignores it is harmless. The helpers act on the owning component, which is passed as
		/// context.
		/// </summary>
		[SavegameSpecialSerialized]
		private abstract class AdvanacementStateBase
		{
			public abstract SettlementAdvancement.State state { get; }

			public abstract bool canGrow { get; }

			public virtual void Initialize(SettlementAdvancement context)
			{
			}

			public virtual void OnLoadedFromSavegame(SettlementAdvancement context)
			{
			}

			public virtual void StartAdvancement(SettlementAdvancement context)
			{
			}

			public virtual void AcceptAdvancement(SettlementAdvancement context, IActor actor)
			{
			}

			public virtual void UpdateContracts(SettlementAdvancement context)
			{
			}

			public virtual void DayEnd(SettlementAdvancement context, GameDate date)
			{
			}

			public virtual void SelectShop(SettlementAdvancement context, Shop shop)
			{
			}

			public virtual void Cancel(SettlementAdvancement context)
			{
			}

			protected void SpawnPossibleShops(SettlementAdvancement context)
			{
				context._possibleShops = context.GetPossibleShops(context.settlement.tier.nextTier, context._possibleShops);
			}

			/// <summary>
			/// The tier is raised first, and the chosen shop counts toward the new tier's
			/// placedShopsCount. A count of 3 therefore queues the chosen shop plus two random
			/// candidates. A missing shop only logs an error. Afterwards the candidates and the
			/// selection are cleared and the machine returns to GROW.
			/// </summary>
			protected void Advance(SettlementAdvancement context)
			{
				context.settlement.tier = context.settlement.tier.nextTier;
				if (context.selectedShop != null)
				{
					context.settlement.buildingQueue.RequestBuilding(context.selectedShop.building, context.settlement.placementContext, null);
					context._possibleShops.Remove(context.selectedShop);
				}
				else
				{
					Debug.LogError("Trying to advance a town without selecting a shop");
				}
				for (int i = 0; i < context.settlement.tier.placedShopsCount - 1; i++)
				{
					if (context._possibleShops.Count > 0)
					{
						Shop shop = Utils.RandomItemAndRemove<Shop>(context._possibleShops, true);
						context.settlement.buildingQueue.RequestBuilding(shop.building, context.settlement.placementContext, null);
					}
					else
					{
						Debug.LogError("Not enough possible shops to spawn for tier: " + context.settlement.tier.tierName);
					}
				}
				context.OnAdvancementCompleted();
				context._possibleShops.Clear();
				context._selectedShopRef.Clear();
				context._selectedShop = null;
				context.ChangeState(SettlementAdvancement.State.GROW);
			}

			/// <summary>
			/// Icons start hidden and are tied to the region's town building; callers show them.
			/// </summary>
			protected SettlementActionIcon InstantiateIcon(SettlementActionIcon prefab, Settlement settlement, GameObject target)
			{
				SettlementActionIcon settlementActionIcon = ManagerBehaviour<ObjectIconManager>.instance.CreateAndRegisterIcon<SettlementActionIcon>(prefab, target, "Settlements");
				settlementActionIcon.isVisible = false;
				settlementActionIcon.contextBuilding = settlement.region.regionalBuilding;
				return settlementActionIcon;
			}
		}

		private class AcceptState : SettlementAdvancement.AdvanacementStateBase
		{
			public override SettlementAdvancement.State state
			{
				get
				{
					return SettlementAdvancement.State.ACCEPT;
				}
			}

			public override bool canGrow
			{
				get
				{
					return false;
				}
			}

			public override void OnLoadedFromSavegame(SettlementAdvancement context)
			{
				this.SpawnAdvancementIcon(context);
				base.SpawnPossibleShops(context);
			}

			/// <summary>
			/// The local player as permit owner gets no deadline, and any other owner gets one a
			/// random number of months ahead. Each product the next tier needs yields one contract
			/// with an amount drawn from its range.
			/// </summary>
			public override void Initialize(SettlementAdvancement context)
			{
				IActor permitOwner = ManagerBehaviour<PermitManager>.instance.GetPermitOwner(context.settlement.region, null);
				if (Player.localPlayer == permitOwner)
				{
					context._timeoutDate = GameDate.MIN_DATE;
				}
				else
				{
					context._timeoutDate = ManagerBehaviour<TimeManager>.instance.today.AddDays(context.timeoutRange.RandomInRange(true) * GameDate.DAYS_PER_MONTH);
				}
				context._possibleShops = context.GetPossibleShops(context.settlement.tier.nextTier, context._possibleShops);
				foreach (SettlementTier.RandomProductAmount randomProductAmount in context.settlement.tier.nextTier.neededProducts)
				{
					AdvancementContract contract = new AdvancementContract(context.settlement, randomProductAmount.amountRange.RandomInRange(true), context.settlement.buildings.contractTarget, randomProductAmount.product, context.payoutPriceMarkup);
					context._contracts.Add(contract);
				}
				this.SpawnAdvancementIcon(context);
			}

			/// <summary>
			/// Fires only once the deadline has strictly passed, and an unset deadline never fires.
			/// With no chosen shop, a random candidate is taken so Advance has one to build.
			/// </summary>
			public override void DayEnd(SettlementAdvancement context, GameDate date)
			{
				if (context._timeoutDate != GameDate.MIN_DATE && context._timeoutDate < date)
				{
					if (context._selectedShop == null)
					{
						context._selectedShop = Utils.RandomItem<Shop>(context.possibleShops, false).building;
						context._selectedShopRef.Clear();
					}
					this.Cleanup(context);
					base.Advance(context);
				}
			}

			private void SpawnAdvancementIcon(SettlementAdvancement context)
			{
				if (context.spawnGrowthIcon && context.growthIconPrefab)
				{
					this._iconPrefab = context.growthIconPrefab;
					this._icon = base.InstantiateIcon(context.growthIconPrefab, context.settlement, context.settlement.region.regionalBuilding.gameObject);
					this._icon.isVisible = true;
				}
			}

			public override void Cancel(SettlementAdvancement context)
			{
				this.Cleanup(context);
				context._possibleShops.Clear();
				context.ChangeState(SettlementAdvancement.State.GROW);
			}

			private void Cleanup(SettlementAdvancement context)
			{
				if (this._icon)
				{
					ManagerBehaviour<ObjectIconManager>.instance.DestroyIcon(this._icon, this._iconPrefab);
				}
				foreach (AdvancementContract advancementContract in context._contracts)
				{
					advancementContract.Deprecate();
				}
				context._contracts.Clear();
			}

			/// <summary>
			/// Contracts stay in context._contracts after acceptance, so DeliverState tracks the
			/// same objects.
			/// </summary>
			public override void AcceptAdvancement(SettlementAdvancement context, IActor actor)
			{
				foreach (AdvancementContract advancementContract in context._contracts)
				{
					actor.Get<IContractsAgent>().AcceptContract(advancementContract);
				}
				if (this._icon)
				{
					ManagerBehaviour<ObjectIconManager>.instance.DestroyIcon(this._icon, this._iconPrefab);
				}
				context.ChangeState(SettlementAdvancement.State.DELIVER);
			}

			private SettlementActionIcon _icon;

			private SettlementActionIcon _iconPrefab;
		}

		private class DeliverState : SettlementAdvancement.AdvanacementStateBase
		{
			public override SettlementAdvancement.State state
			{
				get
				{
					return SettlementAdvancement.State.DELIVER;
				}
			}

			public override bool canGrow
			{
				get
				{
					return false;
				}
			}

			public override void OnLoadedFromSavegame(SettlementAdvancement context)
			{
				this.SpawnIcons(context);
				base.SpawnPossibleShops(context);
			}

			public override void Initialize(SettlementAdvancement context)
			{
				this.SpawnIcons(context);
			}

			public override void DayEnd(SettlementAdvancement context, GameDate date)
			{
				if (context._timeoutDate != GameDate.MIN_DATE && context._timeoutDate < date)
				{
					if (context._selectedShop == null)
					{
						context._selectedShop = Utils.RandomItem<Shop>(context.possibleShops, false).building;
						context._selectedShopRef.Clear();
					}
					this.Cleanup(context);
					base.Advance(context);
				}
			}

			/// <summary>
			/// Walks backwards to remove completed contracts and hide their icons. Advancing needs
			/// both an empty list and a chosen shop. For example, if the last contract completes
			/// before any shop is chosen, SelectShop performs the advance later.
			/// </summary>
			public override void UpdateContracts(SettlementAdvancement context)
			{
				for (int i = context._contracts.Count - 1; i >= 0; i--)
				{
					AdvancementContract advancementContract = context._contracts[i];
					if (advancementContract.completed)
					{
						SettlementActionIcon settlementActionIcon;
						if (this._iconMap.TryGetValue(advancementContract, out settlementActionIcon))
						{
							settlementActionIcon.isVisible = false;
						}
						context._contracts.RemoveAt(i);
					}
				}
				if (context._contracts.Count == 0 && context._selectedShop != null)
				{
					this.Cleanup(context);
					base.Advance(context);
				}
			}

			public override void SelectShop(SettlementAdvancement context, Shop shop)
			{
				context._selectedShop = shop.building;
				context._selectedShopRef.Clear();
				if (context._contracts.Count == 0 && context._selectedShop != null)
				{
					this.Cleanup(context);
					base.Advance(context);
				}
			}

			public override void Cancel(SettlementAdvancement context)
			{
				this.Cleanup(context);
				context.ChangeState(SettlementAdvancement.State.GROW);
			}

			/// <summary>
			/// Deprecates any contracts still outstanding, destroys every icon this state spawned,
			/// and empties both lookups.
			/// </summary>
			private void Cleanup(SettlementAdvancement context)
			{
				foreach (AdvancementContract advancementContract in context.contracts)
				{
					advancementContract.Deprecate();
				}
				this._iconMap.Clear();
				for (int i = 0; i < this._icons.Count; i++)
				{
					SettlementAdvancement.DeliverState.IconEntry icon = this._icons[i];
					ManagerBehaviour<ObjectIconManager>.instance.DestroyIcon(icon.instance, icon.prefab);
				}
				this._icons.Clear();
				context._contracts.Clear();
			}

			/// <summary>
			/// Spawns one icon per contract at the contract target and one growth icon at the town
			/// building. Only contract icons enter _iconMap, so UpdateContracts hides the right
			/// one.
			/// </summary>
			private void SpawnIcons(SettlementAdvancement context)
			{
				if (context.spawnContractIcons)
				{
					ContractsTarget contractTarget = context.settlement.buildings.contractTarget;
					if (contractTarget && context.contractIconPrefab)
					{
						foreach (AdvancementContract contract in context.contracts)
						{
							this.SpawnIcon(context, context.contractIconPrefab, contractTarget.gameObject, contract);
						}
					}
				}
				if (context.spawnGrowthIcon && context.growthIconPrefab)
				{
					Building regionalBuilding = context.settlement.region.regionalBuilding;
					this.SpawnIcon(context, context.growthIconPrefab, regionalBuilding.gameObject, null);
				}
			}

			private void SpawnIcon(SettlementAdvancement context, SettlementActionIcon iconPrefab, GameObject iconTarget, AdvancementContract contract = null)
			{
				SettlementActionIcon settlementActionIcon = base.InstantiateIcon(iconPrefab, context.settlement, iconTarget);
				settlementActionIcon.isVisible = true;
				this._icons.Add(new SettlementAdvancement.DeliverState.IconEntry
				{
					instance = settlementActionIcon,
					prefab = iconPrefab
				});
				if (contract != null)
				{
					this._iconMap[contract] = settlementActionIcon;
					settlementActionIcon.ShowIcon(contract.product);
				}
			}

			private List<SettlementAdvancement.DeliverState.IconEntry> _icons = new List<SettlementAdvancement.DeliverState.IconEntry>();

			private Dictionary<Contract, SettlementActionIcon> _iconMap = new Dictionary<Contract, SettlementActionIcon>();

			private struct IconEntry
			{
				public SettlementActionIcon instance;

				public SettlementActionIcon prefab;
			}
		}

		private class GrowState : SettlementAdvancement.AdvanacementStateBase
		{
			public override SettlementAdvancement.State state
			{
				get
				{
					return SettlementAdvancement.State.GROW;
				}
			}

			public override bool canGrow
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Stays in GROW when the settlement already has a contract or the next tier needs no
			/// products. nextTier is dereferenced here, so it must exist, which canAdvance reports.
			/// </summary>
			public override void StartAdvancement(SettlementAdvancement context)
			{
				if (context.settlement.contracts.hasContract || context.settlement.tier.nextTier.neededProducts.Length == 0)
				{
					return;
				}
				context.ChangeState(SettlementAdvancement.State.ACCEPT);
			}
		}

		private enum State
		{
			GROW,
			ACCEPT,
			DELIVER
		}
	}
	
	/// <summary>
	/// Raised on each state change; started is true only when ACCEPT begins.
	/// </summary>
	public struct SettlementAdvancementStageStartEvent
	{
		public SettlementAdvancementStageStartEvent(Settlement settlement, bool started)
		{
			this.settlement = settlement;
			this.started = started;
		}

		public readonly Settlement settlement;

		public readonly bool started;
	}
}
