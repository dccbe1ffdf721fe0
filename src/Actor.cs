using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Base of the actors. Its IActorComponents (on its GameObject and children) are handed the
	/// actor on Awake and get the world-ready call through it; Get finds them by type.
	/// </summary>
	public abstract class Actor : MonoBehaviour, IActor, IWorldReadyListener
	{
		[SavegameSerialized]
		private string _actorName;

		[SavegameSerialized]
		protected Color _color;

		[SavegameConstructorParams]
		protected object[] _constructorParameters;

		[SavegameSerialized]
		protected IActorBuildingCollection _buildings;

		[SerializeField]
		private AiSharedPathfinder _sharedPathfinder;

		private AiSharedPathfinder _sharedPathfinderInstance;

		private readonly Dictionary<Type, object> _components = new Dictionary<Type, object>();

		public int id { get; set; }

		public string actorName
		{
			get => _actorName;
			set => _actorName = value;
		}

		public Color color
		{
			get => _color;
			set => _color = value;
		}

		public IActorBuildingCollection buildings => _buildings;

		public IMoneyAgent money => Get<IMoneyAgent>();

		public ILoansAgent loans => Get<ILoansAgent>();

		public ITechTreeAgent techTree => Get<ITechTreeAgent>();

		public ITechTreeLogistics techTreeLogistics => Get<ITechTreeLogistics>();

		public ActorModifiers modifiers { get; } = new ActorModifiers();

		public IContractsAgent contracts => Get<IContractsAgent>();

		public IWorldEventAgent worldEvents => Get<IWorldEventAgent>();

		/// <summary>
		/// The actor's own copy of its pathfinder asset, made on first use and shared by its
		/// placement searches.
		/// </summary>
		public IAiSharedPathfinder sharedPathfinder
		{
			get
			{
				if (!_sharedPathfinderInstance && _sharedPathfinder)
				{
					_sharedPathfinderInstance = Instantiate(_sharedPathfinder);
				}

				return _sharedPathfinderInstance;
			}
		}

		public T Get<T>()
		{
			object component;
			if (!_components.TryGetValue(typeof(T), out component) || Utils.IsNull(component))
			{
				component = GetComponentInChildren<T>(true);
				_components[typeof(T)] = component;
			}

			return (T) component;
		}

		protected virtual IActorBuildingCollection InitializeBuildingCollection()
		{
			return new ActorBuildingCollection();
		}

		protected virtual void Awake()
		{
			if (_buildings == null)
			{
				_buildings = InitializeBuildingCollection();
			}

			foreach (IActorComponent component in GetComponentsInChildren<IActorComponent>(true))
			{
				component.OnActorAwake(this);
			}
		}

		public virtual void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			foreach (IActorComponent component in GetComponentsInChildren<IActorComponent>(true))
			{
				component.OnWorldBecameReady(isLoadedFromSavegame);
			}
		}

		/// <summary>
		/// Takes the actor out of the game: its buildings are demolished and it leaves the
		/// ActorManager.
		/// </summary>
		public virtual void Kill()
		{
			foreach (Building building in new List<Building>(_buildings))
			{
				building.OnDemolish(this);
			}

			ManagerBehaviour<ActorManager>.instance.DeregisterActor(this);
		}

		/// <summary>
		/// Whether the given actor may demolish this actor's piece of the network at the tile: only
		/// its owner may.
		/// </summary>
		public virtual bool CanDemolishNetwork(IActor actor, ConnectivityNetwork network, int tile)
		{
			return network.canBeDemolished && actor == (IActor) this;
		}

		/// <summary>
		/// Difficulty settings of this actor's own, used instead of the game's; the base actor has
		/// none.
		/// </summary>
		public virtual bool TryGetDifficultyParametersOverride(out DifficultyParameters difficultyParametersOverride)
		{
			difficultyParametersOverride = null;
			return false;
		}

		/// <summary>
		/// Called by the savegame once the actor's saved fields are restored.
		/// </summary>
		public virtual void AfterSavegameLoad()
		{
		}

		protected virtual void OnDestroy()
		{
			_components.Clear();
			if (_sharedPathfinderInstance)
			{
				Destroy(_sharedPathfinderInstance);
			}
		}

		public override string ToString()
		{
			return actorName;
		}
	}
}
