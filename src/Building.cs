/*
 * Places, owns, runs and removes a building made from a prefab on the tile grid. Create
 * instantiates the prefab and records its owner, region, settlement, price paid and savegame
 * constructor arguments. It then lays the prefab's network connections, caches sibling components,
 * registers the building, flattens the tiles it covers and notifies listeners. OnDemolish reverses
 * the tile and network changes before destroying the object. Working and user-enabled state are
 * kept as bit flags, which UpdateBuilding turns into shown or hidden effect objects, while
 * CreateTemporaryVisualization builds a separate, unregistered preview object from a prefab.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using I2.Loc;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[SavegameEntityObject, SavegameGameDataObject(gameDataType = "buildings")]
	public class Building : MonoBehaviour, IGameDataObject, IActorOwned, ICopyableSettings, IDemolishable, IGameDataLoadedListener, ICacheDependencyObject
	{
		private Tagsonomy<BuildingTag> tagsonomy
		{
			get
			{
				// Built from the tags array on first use and kept afterwards.
				return this._tagsonomy ?? (this._tagsonomy = new Tagsonomy<BuildingTag>(this.tags));
			}
		}

		public BuildingTopology topology
		{
			get
			{
				return this._topology.Get(this);
			}
		}

		public BuildingPlacementValidator validator
		{
			get
			{
				return this._validator.Get(this);
			}
		}

		public BuildingConnectionManager connectionManager
		{
			get
			{
				return this._connectionManager.Get(this);
			}
		}

		public BuildingAnalysis analysis
		{
			get
			{
				return this._analysis.Get(this);
			}
		}

		public IProductStorage storage
		{
			get
			{
				return this._storage.Get(this);
			}
		}

		public BuildingLogistics logistics
		{
			get
			{
				return this._logistics.Get(this);
			}
		}

		public Module module
		{
			get
			{
				return this._module.Get(this);
			}
		}

		public bool isModule
		{
			get
			{
				// Uses the object-to-bool conversion, so this is false when no Module component is
				// found.
				return this.module;
			}
		}

		public ModuleOwner moduleOwner
		{
			get
			{
				return this._moduleOwner.Get(this);
			}
		}

		public bool isModuleOwner
		{
			get
			{
				return this.moduleOwner;
			}
		}

		public RecipeUser recipeUser
		{
			get
			{
				return this._recipeUser.Get(this);
			}
		}

		public Harvester harvester
		{
			get
			{
				return this._harvester.Get(this);
			}
		}

		public ResidentialBuilding house
		{
			get
			{
				return this._house.Get(this);
			}
		}

		public AiBuildingPlacementEvaluator placementEvaluator
		{
			get
			{
				return this._placementEvaluator.Get(this);
			}
		}

		public ManualDestinationManager manualDestinations
		{
			get
			{
				return this._manualDestinations.Get(this);
			}
		}

		public BuildingOutline outline
		{
			get
			{
				return this._outline.Get(this);
			}
		}

		/// <summary>
		/// Falls back to buildPermit when no separate buy permit is set.
		/// </summary>
		public PermitType buyPermit
		{
			get
			{
				if (!this._buyPermit)
				{
					return this.buildPermit;
				}
				return this._buyPermit;
			}
		}

		/// <summary>
		/// The working state UpdateBuilding last applied; it starts false, so a building that never
		/// works leaves its effect objects untouched.
		/// </summary>
		private bool _workingStateLastFrame;

		private Tagsonomy<BuildingTag> _tagsonomy;

		private LazyComponentRef<BuildingTopology> _topology;

		private LazyComponentRef<BuildingPlacementValidator> _validator;

		private LazyComponentRef<BuildingConnectionManager> _connectionManager;

		private LazyComponentRef<BuildingAnalysis> _analysis;

		private LazyComponentRef<IProductStorage> _storage;

		private LazyComponentRef<BuildingLogistics> _logistics;

		private LazyComponentRef<Module> _module;

		private LazyComponentRef<ModuleOwner> _moduleOwner;

		private LazyComponentRef<RecipeUser> _recipeUser;

		private LazyComponentRef<Harvester> _harvester;

		private LazyComponentRef<ResidentialBuilding> _house;

		private LazyComponentRef<AiBuildingPlacementEvaluator> _placementEvaluator;

		private LazyComponentRef<ManualDestinationManager> _manualDestinations;

		private LazyComponentRef<BuildingOutline> _outline;

		[Header("Configuration")]
		[SavegameSerialized]
		public string buildingName;

		[SerializeField]
		private string _buildingPanelName;

		[SerializeField]
		private string _constructionBarLabel;

		[TextArea]
		public string description;

		[FormerlySerializedAs("BaseCost")]
		public float baseCost;

		public ParticleSystem spawnDust;

		public int uiOrder;

		public ThemedSVGAsset svgIcon;

		public ThemedSprite constructionBarIcon;

		public ThemedSprite buildingPanelHeaderImage;

		public ThemedAudioEvent placementAudioEvent;

		[GameDataObjectProperty(typeof(BuildingTag), null)]
		public BuildingTag[] tags;

		[GameDataObjectProperty(typeof(DataCategory), "buildingCategories")]
		public DataCategory category;

		public GameObject[] onlyEnabledOnBuildingRunning;

		[GameDataObjectProperty(typeof(PermitType), null)]
		public PermitType buildPermit;

		[SerializeField]
		[GameDataObjectProperty(typeof(PermitType), null)]
		private PermitType _buyPermit;

		[Header("Runtime Assigned")]
		public Building prefab;

		[SavegameSerialized]
		public Region region;

		[SavegameSerialized]
		public SettlementBase settlement;

		/// <summary>
		/// Not marked for the savegame; the owner's GUID is kept in constructorParams instead, and
		/// ChangeOwner keeps that slot current.
		/// </summary>
		public IActor buildingOwner;

		/// <summary>
		/// Set from the x and y passed to Create, as the tile index of that cell.
		/// </summary>
		[NonSerialized]
		public int tile;

		[NonSerialized]
		public Direction rotation;

		[SavegameSerialized]
		public BuildingStateFlags buildingStateFlags;

		public event Action<Building, IActor, IActor> onDemolish;

		public event Action<IActorOwned, IActor, IActor> onOwnerChanged;

		/// <summary>
		/// An empty or null override label falls back to buildingName; buildingPanelName below
		/// works the same way.
		/// </summary>
		public string constructionBarLabel
		{
			get
			{
				if (!string.IsNullOrEmpty(this._constructionBarLabel))
				{
					return this._constructionBarLabel;
				}
				return this.buildingName;
			}
		}

		public string buildingPanelName
		{
			get
			{
				if (!string.IsNullOrEmpty(this._buildingPanelName))
				{
					return this._buildingPanelName;
				}
				return this.buildingName;
			}
			set
			{
				this._buildingPanelName = value;
			}
		}

		public void ChangeOwner(IActor newOwner)
		{
			IActor actor = this.buildingOwner;
			this.buildingOwner = newOwner;
			// Slot 4 holds the owner GUID given to Create, so a reloaded building is recreated
			// under the new owner.
			this.constructorParams[4] = GuidMapper.instance.GetGUIDForObject(newOwner);
			actor.buildings.Remove(this);
			this.buildingOwner.buildings.Add(this);
			this.UpdateDiscoverersAfterOwnerChanged();
			// Modules follow their owner, each through its own ChangeOwner, so nested module
			// owners are handled by recursion.
			if (this.moduleOwner)
			{
				foreach (Module module in this.moduleOwner.modules)
				{
					module.building.ChangeOwner(newOwner);
				}
			}
			// The event fires last, with the old and new owner, after the lists, discovery and
			// modules have all been updated.
			Action<IActorOwned, IActor, IActor> action = this.onOwnerChanged;
			if (action == null)
			{
				return;
			}
			action(this, actor, this.buildingOwner);
		}

		/// <summary>
		/// Does nothing unless this building has an IDiscoverable component; otherwise it checks
		/// the buildings of the local player and of every AI player.
		/// </summary>
		private void UpdateDiscoverersAfterOwnerChanged()
		{
			if (base.GetComponent<IDiscoverable>() == null)
			{
				return;
			}
			this.UpdateDiscoverersAfterOwnerChanged(Player.localPlayer);
			foreach (AiPlayer actor in ManagerBehaviour<AiPlayerManager>.instance.aiPlayers)
			{
				this.UpdateDiscoverersAfterOwnerChanged(actor);
			}
		}

		private void UpdateDiscoverersAfterOwnerChanged(IActor actor)
		{
			// Only discoverers whose range covers this building's tile re-evaluate it.
			foreach (Building building in actor.buildings)
			{
				BuildingDiscoverer component = building.GetComponent<BuildingDiscoverer>();
				if (!(component == null) && component.IsWithinRange(this.tile))
				{
					component.UpdateDiscoverables(this);
				}
			}
		}

		/// <summary>
		/// The instance is fully set up before it is registered; tiles are then flattened, and only
		/// after that do the SendMessage and callback receivers, followed by the optional context
		/// object, hear of it.
		/// </summary>
		[SavegameEntityConstructor]
		public static Building Create(Building prefab, int x, int y, Direction rotation, IActor owner, GameObject context = null)
		{
			Building building = Building.CreateBuildingInstance(prefab, x, y, rotation, owner);
			ManagerBehaviour<BuildingManager>.instance.Register(building);
			building.UpdateAffectedTiles();
			building.gameObject.SendMessage("OnBuildingCreated", SendMessageOptions.DontRequireReceiver);
			Utils.Invoke<Building, IBuildingCreatedCallbackReceiver>(building, delegate(IBuildingCreatedCallbackReceiver receiver, Building built)
			{
				receiver.OnCreated(built);
			});
			context?.SendMessage("OnBuildingCreatedInContext", building, SendMessageOptions.DontRequireReceiver);
			return building;
		}

		/// <summary>
		/// If there is no topology the list stays empty, and no tile is flattened or notified.
		/// </summary>
		private void UpdateAffectedTiles()
		{
			List<int> affectedTiles = ListPool<int>.Get();
			BuildingTopology buildingTopology = this.topology;
			if (buildingTopology != null)
			{
				// Each affected tile is flattened and reported to its resource node, if any, and
				// to the network manager as built over.
				buildingTopology.GetAffectedTiles(affectedTiles);
			}
			World.Visuals.SetFlat(affectedTiles, true);
			foreach (int affectedTile in affectedTiles)
			{
				World.ResourceNodes.GetResource(affectedTile)?.OnBuiltOnTop(this);
				ManagerBehaviour<ConnectivityNetworkManager>.instance.OnBuiltOnTop(affectedTile);
			}
			ListPool<int>.Return(affectedTiles);
		}

		/// <summary>
		/// Parents the instance under the BuildingsFolder and names it after buildingName.
		/// </summary>
		private static Building CreateBuildingInstance(Building prefab, int x, int y, Direction rotation, IActor owner)
		{
			Building component = UnityEngine.Object.Instantiate<Building>(prefab, World.Pos(x, y), Tile.GetRotation((byte)rotation), SceneFolders.GetFolder("BuildingsFolder", null));
			component.prefab = prefab;
			component.name = component.buildingName;
			component.tile = Tile.GetIndex(x, y);
			component.rotation = rotation;
			component.buildingOwner = owner;
			owner.buildings.Add(component);
			component.region = ManagerBehaviour<RegionManager>.instance.GetRegionByTile(component.tile);
			Region region = component.region;
			component.settlement = ((region != null) ? region.settlement : null);
			// The price is fixed at placement from the prefab, the owner and the tile, and the
			// demolish refund is later derived from it.
			component.paidToBuild = prefab.GetCostForActor(owner, component.tile);
			// These six values line up with Create's parameters in order, which is how a saved
			// building is rebuilt; the context slot is always saved as null.
			component.constructorParams = new object[]
			{
				SavegamePrefabIdentifier.Create(typeof(Building), prefab.name),
				x,
				y,
				rotation,
				GuidMapper.instance.GetGUIDForObject(owner),
				null
			};
			component.PlaceConnections();
			component.CacheDependencies();
			TechTreeUser techTreeUser = component.GetComponent<TechTreeUser>();
			if (techTreeUser != null)
			{
				techTreeUser.Initialize();
			}
			// Hidden here to match _workingStateLastFrame starting false; UpdateBuilding shows
			// them only once the working state flips to true.
			foreach (GameObject gameObject in component.onlyEnabledOnBuildingRunning)
			{
				gameObject.SetActive(false);
			}
			component.gameObject.SetActive(true);
			return component;
		}

		/// <summary>
		/// Lays each visible connection on its network's reality layer, skipping connections whose
		/// network is not found.
		/// </summary>
		private void PlaceConnections()
		{
			BuildingConnectionManager buildingConnectionManager = this.connectionManager;
			if (buildingConnectionManager == null)
			{
				return;
			}
			for (int i = 0; i < buildingConnectionManager.connections.Length; i++)
			{
				Connection connection = buildingConnectionManager.connections[i];
				if (!connection.invisible)
				{
					ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(connection.network);
					if (!(network == null))
					{
						int x;
						int y;
						Tile.GetCoordinates(this.tile, out x, out y);
						List<int> connectionTiles = connection.GetConnectionTiles(x, y, this.rotation, null);
						byte[] connectivities = connection.GetConnectivities(this.rotation);
						TierModule component = network.realityLayer.GetComponent<TierModule>();
						Direction connectionDirection = connection.GetConnectionDirection(this.rotation);
						for (int j = 0; j < connectionTiles.Count; j++)
						{
							// Without a TierModule on the layer, tiles are placed with no tier
							// bookkeeping.
							if (object.ReferenceEquals(component, null))
							{
								network.realityLayer.Place(connectionTiles[j], this.buildingOwner, connectivities[j], ConnectivityNetworkLayer.PlaceOptions.NONE);
							}
							else
							{
								// Tier choice: an empty tile starts at -1, and the neighbour one
								// step along the connection direction decides. If the tile is
								// empty and the neighbour has tier 2, the result is 2. If the tile
								// has tier 1, the neighbour has 2 and connection.tier is 3, the
								// result is 3. Equal tiers are kept. When there is no neighbour,
								// an empty tile takes connection.tier and an occupied one keeps
								// its own tier.
								int connectionTile = connectionTiles[j];
								int currentTier;
								if (!network.realityLayer.At(connectionTile, false))
								{
									currentTier = -1;
								}
								else
								{
									currentTier = component.GetTier(connectionTile);
								}
								int newTier = currentTier;
								int tileIndex = connectionTiles[j];
								int neighbourX;
								int neighbourY;
								Tile.GetCoordinates(tileIndex, out neighbourX, out neighbourY);
								// The neighbour in the connection direction is the tile whose
								// tier is checked below.
								Tile.Move(ref neighbourX, ref neighbourY, (int)connectionDirection);
								tileIndex = Tile.GetIndex(neighbourX, neighbourY);
								if (network.realityLayer.At(tileIndex, false))
								{
									int existingTier = component.GetTier(tileIndex);
									if (newTier < 0 && existingTier > -1)
									{
										newTier = existingTier;
									}
									else if (newTier != existingTier)
									{
										newTier = connection.tier;
									}
								}
								else if (newTier < 0)
								{
									newTier = connection.tier;
								}
								ManagerBehaviour<ConnectivityNetworkManager>.instance.OnBuiltOnTop(connectionTile);
								network.realityLayer.Place(connectionTile, this.buildingOwner, connectivities[j], ConnectivityNetworkLayer.PlaceOptions.NONE);
								component.SetTier(connectionTiles[j], (byte)newTier);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves eight of the lazy references now and lets each one that caches its own
		/// dependencies do so; the remaining references resolve on first access.
		/// </summary>
		public void CacheDependencies()
		{
			this.CacheDependency<BuildingTopology>(ref this._topology);
			this.CacheDependency<BuildingPlacementValidator>(ref this._validator);
			this.CacheDependency<BuildingConnectionManager>(ref this._connectionManager);
			this.CacheDependency<ModuleOwner>(ref this._moduleOwner);
			this.CacheDependency<RecipeUser>(ref this._recipeUser);
			this.CacheDependency<Harvester>(ref this._harvester);
			this.CacheDependency<ResidentialBuilding>(ref this._house);
			this.CacheDependency<AiBuildingPlacementEvaluator>(ref this._placementEvaluator);
		}

		private void CacheDependency<T>(ref LazyComponentRef<T> lazyRef)
		{
			// A missing component, or one that does not cache dependencies, ends the call here.
			ICacheDependencyObject cacheDependencyObject = lazyRef.Get(this) as ICacheDependencyObject;
			if (cacheDependencyObject == null)
			{
				return;
			}
			cacheDependencyObject.CacheDependencies();
		}

		/// <summary>
		/// The returned object is not registered, owned or placed on the grid, so the caller is
		/// responsible for destroying it.
		/// </summary>
		public static GameObject CreateTemporaryVisualization(Building prefab, Direction rotation = Direction.South, Material replaceMaterial = null)
		{
			GameObject gameObject = new GameObject();
			List<BuildingBehaviour> previewBehaviours = ListPool<BuildingBehaviour>.Get();
			List<BuildingBehaviour> prefabBehaviours = ListPool<BuildingBehaviour>.Get();
			prefab.GetComponents<BuildingBehaviour>(prefabBehaviours);
			foreach (BuildingBehaviour buildingBehaviour in prefabBehaviours)
			{
				if (!buildingBehaviour.removeOnPreview)
				{
					// Only behaviours that opt out of removal are copied; InitializeAsPreview runs
					// on them after all have been copied.
					previewBehaviours.Add(Utils.CopyComponent<BuildingBehaviour>(buildingBehaviour, gameObject));
				}
			}
			ListPool<BuildingBehaviour>.Return(prefabBehaviours);
			foreach (BuildingBehaviour previewBehaviour in previewBehaviours)
			{
				previewBehaviour.InitializeAsPreview(prefab.gameObject, replaceMaterial);
			}
			ListPool<BuildingBehaviour>.Return(previewBehaviours);
			BuildingVisuals prefabVisuals = prefab.GetComponent<BuildingVisuals>();
			GameObject prefabVisualization = (prefabVisuals != null) ? prefabVisuals.visualization : null;
			BuildingVisuals previewVisuals = gameObject.GetComponent<BuildingVisuals>();
			GameObject previewVisualization = (previewVisuals != null) ? previewVisuals.visualization : null;
			List<NestedPrefab> nestedPrefabs = ListPool<NestedPrefab>.Get();
			for (int i = 0; i < prefab.transform.childCount; i++)
			{
				Transform child = prefab.transform.GetChild(i);
				// A child is skipped only when it is the prefab's visualization and the preview
				// already has its own visualization, which avoids a second copy of the model.
				if (!previewVisualization || !(child.gameObject == prefabVisualization))
				{
					nestedPrefabs.Clear();
					child.GetComponentsInChildren<NestedPrefab>(nestedPrefabs);
					// Children with a NestedPrefab anywhere below them are not copied.
					if (nestedPrefabs.Count <= 0)
					{
						GameObject childCopy = UnityEngine.Object.Instantiate<GameObject>(child.gameObject, gameObject.transform);
						childCopy.transform.localPosition = child.localPosition;
						childCopy.transform.localRotation = child.localRotation;
						childCopy.transform.localScale = child.localScale;
					}
				}
			}
			ListPool<NestedPrefab>.Return(nestedPrefabs);
			if (replaceMaterial)
			{
				List<Renderer> renderers = ListPool<Renderer>.Get();
				gameObject.GetComponentsInChildren<Renderer>(renderers);
				foreach (Renderer renderer in renderers)
				{
					renderer.sharedMaterial = replaceMaterial;
				}
				ListPool<Renderer>.Return(renderers);
			}
			TechTreeUser techTreeUser = prefab.GetComponent<TechTreeUser>();
			if (techTreeUser != null)
			{
				// Applies the local player's tech-tree unlock effects, so the preview reflects
				// that player's unlocks.
				techTreeUser.TryApplyingUnlockEffects(gameObject, Player.localPlayer.Get<ITechTreeAgent>());
			}
			gameObject.transform.rotation = Tile.GetRotation((byte)rotation);
			return gameObject;
		}

		public bool HasTag(BuildingTag tag)
		{
			return this.tagsonomy.HasTag(tag);
		}

		/// <summary>
		/// An empty argument list returns true; HasAnyTag returns false for an empty list.
		/// </summary>
		public bool HasAllTags(params BuildingTag[] tagsToCheck)
		{
			for (int i = 0; i < tagsToCheck.Length; i++)
			{
				if (!this.tagsonomy.HasTag(tagsToCheck[i]))
				{
					return false;
				}
			}
			return true;
		}

		public bool HasAnyTag(BuildingTag[] tags)
		{
			foreach (BuildingTag tag in tags)
			{
				if (this.tagsonomy.HasTag(tag))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasAnyTag(List<BuildingTag> tags)
		{
			using (List<BuildingTag>.Enumerator enumerator = tags.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BuildingTag tag = enumerator.Current;
					if (this.tagsonomy.HasTag(tag))
					{
						return true;
					}
				}
			}
			return false;
		}

		public List<BuildingTag> GetTags(List<BuildingTag> preAlloc = null)
		{
			return this.tagsonomy.GetTags(preAlloc);
		}

		/// <summary>
		/// Every bit in flag must be set, so a combined mask such as UserEnabled | IsWorking is
		/// true only when both flags are set.
		/// </summary>
		public bool IsStateFlagSet(BuildingStateFlags flag)
		{
			return (this.buildingStateFlags & flag) == flag;
		}

		public void SetStateFlag(BuildingStateFlags flag, bool value)
		{
			if (value)
			{
				this.buildingStateFlags |= flag;
				return;
			}
			this.buildingStateFlags &= ~flag;
		}

		public void SetBuildingName(string newName)
		{
			// Trimmed and upper-cased; a name that is empty after trimming counts as no custom
			// name for the generator.
			this.buildingName = newName.Trim().ToUpper();
			BuildingNameGenerator component = base.GetComponent<BuildingNameGenerator>();
			if (!component)
			{
				return;
			}
			component.nameUpToDate = false;
			component.usingCustomName = !string.IsNullOrEmpty(this.buildingName);
		}

		public void OrientCameraOnMe()
		{
			ManagerBehaviour<CameraManager>.instance.LookAt(this, LookAtMovementType.ANIMATED, 1f);
		}

		/// <summary>
		/// Sends a separate left-button click event to every click handler on this object and its
		/// children.
		/// </summary>
		public void FakeClick()
		{
			IPointerClickHandler[] componentsInChildren = base.GetComponentsInChildren<IPointerClickHandler>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].OnPointerClick(new PointerEventData(EventSystem.current)
				{
					button = PointerEventData.InputButton.Left
				});
			}
		}

		/// <summary>
		/// A null actor pays baseCost with no modifiers. Otherwise the tech tree's cost replaces
		/// baseCost and is multiplied by the actor's modifier for the tile's region, where a
		/// negative tile gives a null region. For example, a tech-tree cost of 100 and a modifier
		/// of 0.8 give 80. The arithmetic is done in float and then widened to double.
		/// </summary>
		public double GetCostForActor(IActor actor, int tile = -1)
		{
			if (actor == null)
			{
				return this.baseCost;
			}
			float cost = this.baseCost;
			ITechTreeAgent techTree = actor.techTree;
			if (techTree != null)
			{
				cost = (float)techTree.GetBuildingCost(this);
			}
			Region region = null;
			if (tile >= 0)
			{
				region = ManagerBehaviour<RegionManager>.instance.GetRegionByTile(tile);
			}
			cost *= actor.modifiers.GetBuildingCostModifier(this, region);
			return cost;
		}

		public double GetLocalPlayerCost(int tile = -1)
		{
			return this.GetCostForActor(Player.localPlayer, tile);
		}

		public IActor GetControlledBy()
		{
			return this.buildingOwner;
		}

		private void Awake()
		{
			// Every new instance starts with UserEnabled as its only flag.
			this.buildingStateFlags = BuildingStateFlags.UserEnabled;
			if (this.topology)
			{
				this.topology.InitializeCollider();
			}
		}

		public void UpdateBuilding()
		{
			// Working requires both IsWorking and CanWork; nothing happens unless this value
			// changes from the last call.
			bool isWorking = this.IsStateFlagSet(BuildingStateFlags.IsWorking) && this.IsStateFlagSet(BuildingStateFlags.CanWork);
			if (this._workingStateLastFrame == isWorking)
			{
				return;
			}
			this._workingStateLastFrame = isWorking;
			List<ParticleSystem> list = ListPool<ParticleSystem>.Get();
			foreach (GameObject gameObject in this.onlyEnabledOnBuildingRunning)
			{
				list.Clear();
				gameObject.GetComponentsInChildren<ParticleSystem>(list);
				// Objects without particle systems are simply shown or hidden. Objects with
				// particle systems are activated when work starts, but they stay active when it
				// stops, and only their emission halts, so particles already in flight finish.
				if (list.Count == 0 || isWorking)
				{
					gameObject.SetActive(isWorking);
					if (list.Count == 0)
					{
						continue;
					}
				}
				foreach (ParticleSystem particleSystem in list)
				{
					if (particleSystem.isEmitting != isWorking)
					{
						if (isWorking)
						{
							particleSystem.Play();
						}
						else
						{
							particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
						}
					}
				}
			}
			ListPool<ParticleSystem>.Return(list);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public IActor GetOwner()
		{
			return this.buildingOwner;
		}

		/// <summary>
		/// Copies only the UserEnabled bit and a name produced from this one by
		/// Utils.IncreaseIndex; a target that is not a Building is ignored.
		/// </summary>
		public void WriteMySettingsTo(object other)
		{
			Building building = other as Building;
			if (building == null)
			{
				return;
			}
			if ((this.buildingStateFlags & BuildingStateFlags.UserEnabled) != 0)
			{
				building.buildingStateFlags |= BuildingStateFlags.UserEnabled;
			}
			else
			{
				building.buildingStateFlags &= ~BuildingStateFlags.UserEnabled;
			}
			building.SetBuildingName(Utils.IncreaseIndex(this.buildingName, false));
		}

		public double paidToBuildAmount
		{
			get
			{
				return this.paidToBuild;
			}
		}

		public double refundAmount
		{
			get
			{
				return this.GetDemolishRefundedAmount();
			}
		}

		public GameObject visualization
		{
			get
			{
				return base.gameObject;
			}
		}

		public bool requiresPopup
		{
			get
			{
				return true;
			}
		}

		public string groupName
		{
			get
			{
				return null;
			}
		}

		DataCategory IGameDataObject.category
		{
			get
			{
				return this.category;
			}
		}

		Transform IDemolishable.transform
		{
			get
			{
				return base.transform;
			}
		}

		public string demolishSound
		{
			get
			{
				return "DemolishBuilding";
			}
		}

		/// <summary>
		/// Three quarters of the price recorded at placement, so a building that cost 200 refunds
		/// 150.
		/// </summary>
		private double GetDemolishRefundedAmount()
		{
			return this.paidToBuild * 0.75;
		}

		public void OnDemolish(IActor demolisher)
		{
			List<int> list = ListPool<int>.Get();
			this.topology.GetAffectedTiles(list);
			foreach (int tile in list)
			{
				World.ResourceNodes.GetResource(tile)?.HarvesterDemolished(this);
			}
			// Connections are trimmed while buildingOwner is still set, because
			// DemolishConnections compares tile owners against it.
			this.DemolishConnections(list);
			ManagerBehaviour<World>.instance?.visuals.SetFlat(list, false);
			ListPool<int>.Return(list);
			this.buildingOwner.buildings.Remove(this);
			IActor formerOwner = this.buildingOwner;
			// The owner is cleared before the event fires, so listeners receive the former owner
			// as an argument.
			this.buildingOwner = null;
			Action<Building, IActor, IActor> action = this.onDemolish;
			if (action != null)
			{
				action(this, demolisher, formerOwner);
			}
			ManagerBehaviour<BuildingManager>.instance?.DeRegister(this, false);
			UnityEngine.Object.DestroyImmediate(base.gameObject);
		}

		/// <summary>
		/// Uses the prefab's connection manager with the current position and rotation to find this
		/// building's connection tiles on each network.
		/// </summary>
		private void DemolishConnections(List<int> affectedTiles)
		{
			if (this.prefab.connectionManager == null)
			{
				return;
			}
			List<Direction> list = ListPool<Direction>.Get();
			int tileX;
			int tileY;
			Tile.GetCoordinates(Tile.GetIndex(base.transform.position), out tileX, out tileY);
			Direction rotation = (Direction)Tile.GetDirection(base.transform.rotation);
			foreach (BuildingNetworkConnections buildingNetworkConnections in this.prefab.connectionManager.GetConnectionIndices(tileX, tileY, rotation, false, false))
			{
				ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(buildingNetworkConnections.network);
				if (!object.ReferenceEquals(network, null))
				{
					using (List<int>.Enumerator enumerator = buildingNetworkConnections.tiles.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							int tile = enumerator.Current;
							// A tile owned by this owner, and not protected by preventDemolish, is
							// removed if it has at most one direction or lies under the building.
							if (!buildingNetworkConnections.preventDemolish)
							{
								if (network.realityLayer.GetOwner(tile) == this.buildingOwner)
								{
									byte connectivity = network.realityLayer.GetConnectivity(tile);
									if (Tile.GetDirCountFromConnectivity(connectivity) <= 1 || affectedTiles.Contains(tile))
									{
										network.realityLayer.Remove(tile, true);
										continue;
									}
								}
							}
							// A kept tile loses only the directions that point into the building's
							// tiles. For example, a tile linked east and west whose western
							// neighbour is covered keeps only east.
							list.Clear();
							list.AddRange(Tile.GetDirsFromConnectivity(network.realityLayer.GetConnectivity(tile)));
							list.RemoveAll((Direction direction) => affectedTiles.Contains(Tile.Move(tile, direction)));
							network.realityLayer.SetConnectivity(tile, Tile.GetConnectivityFromDirs(list));
							network.realityLayer.UpdateTile(tile, true);
						}
					}
				}
			}
			ListPool<Direction>.Return(list);
		}

		/// <summary>
		/// Only turns off the highlight; the object itself is destroyed in OnDemolish.
		/// </summary>
		public void DestroyDemolishable()
		{
			this.demolishableRenderer.OnDisableHighlight();
		}

		public IDemolishableRenderer demolishableRenderer
		{
			get
			{
				return this._demolishableRenderer.Get(this);
			}
		}

		private LazyComponentRef<IDemolishableRenderer> _demolishableRenderer;

		[SavegameConstructorParams]
		public object[] constructorParams;

		/// <summary>
		/// Saved with the building so that the refund still reflects the price paid after a reload.
		/// </summary>
		[SavegameSerialized]
		private double paidToBuild;

		public void OnGameDataLoaded()
		{
			this.CacheDependencies();
			List<IGameDataLoadedListener> list = ListPool<IGameDataLoadedListener>.Get();
			base.GetComponentsInChildren<IGameDataLoadedListener>(list);
			foreach (IGameDataLoadedListener gameDataLoadedListener in list)
			{
				// Skipping this component avoids calling itself again; sibling BuildingBehaviours
				// found here receive the callback through this loop.
				if (gameDataLoadedListener != this)
				{
					gameDataLoadedListener.OnGameDataLoaded();
				}
			}
			ListPool<IGameDataLoadedListener>.Return(list);
		}
	}
}
