/*
 * Holds the single State actor that buys products. It owns the state building at tile 0,0,
 * registers trading handlers and records each product sold to it with a date. Sales feed two dated
 * collections, one of amounts and one of prices, which callers query by range; the amount record
 * is trimmed at each month end. The static instance is set by Create, which CreateBuilding calls
 * when needed. Subscriptions to the time manager are made when the world is ready and dropped on
 * destroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    [SavegameEntityObject]
    public class State : Actor, IGameSpeedOverride
    {
        public static State instance;

        private List<StateTradingHandler> _tradingHandlers = new List<StateTradingHandler>();
        [SavegameSerialized] private ProductInfoCollection _sales = new ProductInfoCollection();
        [SavegameSerialized] private ProductInfoCollection _salesFigures = new ProductInfoCollection();
        [SavegameSerialized] private List<int> _stateConnections = new List<int>();

        [SavegameSerialized]
        private Building _stateBuilding; //to be serialized, used for destinations;

        [FormerlySerializedAs("_pathfinder")]
        public StatePathfinder pathfinder;
        public Stat soldToStateStat;
        
        [GameDataObjectProperty(typeof(BuildingPanelModule))]
        public BuildingPanelModule destinationsModule;

        public Building stateBuilding => _stateBuilding;


        public ReadOnlyList<StateTradingHandler> tradingHandlers => new ReadOnlyList<StateTradingHandler>(this._tradingHandlers);
        public ReadOnlyList<int> stateConnections => new ReadOnlyList<int>(this._stateConnections);
        

        /// <summary>
        /// Does not make a new object. It takes the State already in the scene, gives it the passed
        /// id or a fresh one when the id is negative, and registers it with ActorManager.
        /// </summary>
        [SavegameEntityConstructor]
        public static State Create(int id = -1)
        {
            id = id >= 0 ? id : ManagerBehaviour<ActorManager>.instance.GetUniqueActorId();
            instance = FindObjectOfType<State>();
            instance.id = id;
            instance._constructorParameters = new object[] { id };
            ManagerBehaviour<ActorManager>.instance.RegisterActor(instance);
            return instance;
        }
        
        /// <summary>
        /// Creates the State first if no instance exists, so that it can own the building.
        /// </summary>
        public static Building CreateBuilding(Building prefab)
        {
            if (instance == null)
            {
                State.Create();
            }

            // The state building sits at tile 0,0 and is owned by the state.
            Building building = Building.Create(
                prefab: prefab,
                x: 0,
                y: 0,
                rotation: Direction.North,
                owner: instance,
                context: null
            );
            // The products the building sells are initialised before it is stored as
            // stateBuilding.
            building.GetComponent<IProductSeller>().InitializeSoldProducts();
            instance._stateBuilding = building;
            return building;
        }

        public void RegisterStateTradingHandler(StateTradingHandler tradingHandler)
        {
            _tradingHandlers.Add(tradingHandler);
            // Each handler is subscribed for sales. Handlers are not removed here, so the list
            // only grows.
            tradingHandler.onProductSoldToState += OnProductSoldToState;
        }

        public StateTradingHandler GetClosestStateTradingHandler(int tile) => GetClosestStateTradingHandler(Tile.GetPosition(tile));
        public StateTradingHandler GetClosestStateTradingHandler(Vector3 position)
        {
            if (this._tradingHandlers == null || this._tradingHandlers.Count == 0)
            {
                return null;
            }

            // Sorts all handlers by distance to the position and takes the nearest; ties keep list
            // order because OrderBy is stable.
            return this._tradingHandlers.OrderBy(tradingHandler => Vector3.Distance(tradingHandler.transform.position, position)).FirstOrDefault();
        }

        /// <summary>
        /// For example, passing GamePeriod.month counts sales from one month before today up to
        /// today.
        /// </summary>
        public int GetSoldCount(ProductDefinition product, GamePeriod period)
        {
            var today = ManagerBehaviour<TimeManager>.instance.today;
            return _sales.GetProductInfo(product, today - period, today);
        }

        public int GetSoldCount(ProductDefinition product, GameDate from, GameDate to)
        {
            return _sales.GetProductInfo(product, from, to);
        }
        
        public int GetSalesFigures(ProductDefinition product, GameDate from, GameDate to)
        {
            return _salesFigures.GetProductInfo(product, from, to);
        }

        public void AddStateConnection(int tile)
        {
            _stateConnections.Add(tile);
        }
        
        public void OpenContextUI()
        {
            if (_tradingHandlers.Count > 0)
            {
                BuildingPanelHelper.OpenBuildingPanel(_tradingHandlers.Last().building);
            }
        }

        /// <summary>
        /// Only the local player may demolish, and only on demolishable networks, on tiles the
        /// pathfinder does not mark as important, and where that player holds the full permit; any
        /// failed test returns false.
        /// </summary>
        public override bool CanDemolishNetwork(IActor actor, ConnectivityNetwork network, int tile)
        {
            return network.canBeDemolished 
                   && actor == Player.localPlayer  
                   && !pathfinder.IsImportantTile(tile) 
                   && ManagerBehaviour<PermitManager>.instance.OwnsPermitForTile(actor, tile, ManagerBehaviour<PermitManager>.instance.fullPermit);
        }

        protected override void OnDestroy()
        {
            if (ManagerBehaviour<TimeManager>.instance)
            {
                ManagerBehaviour<TimeManager>.instance.onMonthEnd -= OnMonthEnd;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// At month end, entries dated between two months and one month before today are removed
        /// from _sales; _salesFigures is left as it is.
        /// </summary>
        private void OnMonthEnd(GameDate gd)
        {
            var today = ManagerBehaviour<TimeManager>.instance.today;
            var oneMonthAgo = today - GamePeriod.month;
            var twoMonthsAgo = oneMonthAgo - GamePeriod.month;
            _sales.Remove(twoMonthsAgo, oneMonthAgo);
        }

        private void OnProductSoldToState(ProductDefinition product, int amount, float price)
        {
            _sales.Add(product, amount, ManagerBehaviour<TimeManager>.instance.today);
            // The price is cast to int, so fractions are dropped; for example, 12.9 is stored as
            // 12.
            _salesFigures.Add(product, (int)price, ManagerBehaviour<TimeManager>.instance.today);
            soldToStateStat.SetValue(1, true, true);
        }

        /// <summary>
        /// Never overrides game speed: it returns false and gives back the current level.
        /// </summary>
        public bool OverrideSpeedLevel(int currentSpeedLevel, out int speedLevel)
        {
            speedLevel = currentSpeedLevel;
            return false;
        }

        public override void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            base.OnWorldBecameReady(isLoadedFromSavegame);
            ManagerBehaviour<TimeManager>.instance.onMonthEnd += OnMonthEnd;
        }

        /// <summary>
        /// Both sales collections run their after-load step once the save has been read.
        /// </summary>
        public override void AfterSavegameLoad()
        {
            _sales.AfterSavegameLoad();
            _salesFigures.AfterSavegameLoad();
        }
    }
}
