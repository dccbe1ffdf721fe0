/*
 * Runs the interactive placement of a building prefab. Prepare stores the prefab, an optional hub
 * building and a built callback; StartMode spawns a temporary visual and a tile-highlight mesh.
 * Each frame, UpdateInput reads the hovered tile and the rotation, and UpdatePreview recolors the
 * highlight and moves the visual. Finish only starts a short falling animation that Update
 * advances; when the visual lands, _Finish creates the building, charges its cost, notifies
 * listeners and then stops, switches to module building or restarts. The tile fields, rotation and
 * _affectedIndices are written in UpdateInput and read by validation, preview and construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Also acts as an input block handler for the rotate inputs, registered only while the
	/// component is enabled.
	/// </summary>
	public class BuildBuildingMode : BuildMode, IInputButtonBlockHandler
	{
		/// <summary>
		/// Cached singleton, set in Awake and otherwise found lazily by the instance getter.
		/// </summary>
		private static BuildBuildingMode _instance;

		[Header("Config")]
		[SerializeField, GameDataObjectProperty(typeof(InputButton))]
		private InputButton _rotateButton;

		[SerializeField, GameDataObjectProperty(typeof(InputButton))]
		private InputButton rotateBuildingAxis;

		[SerializeField, GameDataObjectProperty(typeof(InputButton))]
		private InputButton keepBuildingButton;

		/// <summary>
		/// Used only as a template. Awake copies it into holoMaterialInstance, and UpdatePreview
		/// changes the copy's color, so the shared asset is left unchanged.
		/// </summary>
		public Material holoMaterial;
		public Color okayColor;
		public Color errorColor;

		public GameObject ui;
		public GameObject uiRotateOnly;
		public GameObject uiWithModules;

		/// <summary>
		/// These three values are copied onto the SpringInertia that InitVisualization adds to each
		/// new visual.
		/// </summary>
		public Vector3 springDamping;
		public Vector3 springStiffness;
		public float inertiaStrength;
		
		public PlacementContext context { get; } = new PlacementContext();
		/// <summary>
		/// Name of the network layer used to preview connection tiles. That layer is rebuilt on
		/// each preview and cleared in StopMode.
		/// </summary>
		public string connectivityTilesPreviewLayer = "BuildingConnectionsPreview";
		/// <summary>
		/// Height the visual hovers above the highest covered tile or the water. The falling
		/// animation drops it by the same distance.
		/// </summary>
		public float heightOffset = 1;
		/// <summary>
		/// Lerp factor per unscaled second used by UpdateScriptedFalling.
		/// </summary>
		public float fallingSpeed = 7;

		[Header("RUNTIME DEBUG")]
		public GameObject currentVisual;
		public GameObject currentHolo;
		public Building currentPrefab;
		/// <summary>
		/// Stored as a byte from 0 to 3. HandleRotationInput wraps it at both ends.
		/// </summary>
		public Direction rotation;
		
		private Action<Building> builtCallback;
		/// <summary>
		/// Tile indices the prefab covers at _tileIndex with the current rotation. The list is
		/// cleared and refilled in every UpdateInput and shared by validation, the highlight mesh,
		/// UI placement and game actions.
		/// </summary>
		private List<int> _affectedIndices = new List<int>();
		private BuildingPlacementValidator _placementValidator;
		/// <summary>
		/// When set, Prepare returns without changing anything for any other prefab.
		/// </summary>
		public Building onlyAllowedBuilding;
		
		private object _currentGameAction;
		
		// hold and falling relates

		private bool isCurrentlyAnimatingFalling;
		private Vector3 fallingTarget;
		private Material holoMaterialInstance;
		private Mesh holoMesh;
		private int _tileX;
		private int _tileY;
		private int _tileIndex;

		/// <summary>
		/// Returns the cached instance, or searches the scene when it is null, for example before
		/// Awake has run.
		/// </summary>
		public static BuildBuildingMode instance
		{
			get
			{
				if (_instance == null) 
					_instance = FindObjectOfType<BuildBuildingMode>();
				return _instance;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Awake overwrites any cached instance, so the most recently awakened component wins.
			_instance = this;
			holoMaterialInstance = new Material(holoMaterial);
		}

		public event Action<Building> OnSomethingWasBuilt;

		/// <summary>
		/// StartMode runs only if a prefab is set after Prepare, so a null result from Prepare
		/// leaves the mode idle.
		/// </summary>
		public void PrepareAndStart(Building prefab, Player player = null, Action<Building> builtCallback = null, GameObject context = null)
		{
			Prepare(prefab, player, builtCallback, context);
			if (currentPrefab == null)
				return;
			StartMode();
		}
		
		public void PrepareFromStringAndStart(string building, Player player = null)
		{
			PrepareFromString(building);
			if (currentPrefab == null)
				return;
			StartMode();
		}
		public void PrepareFromString(string building, Player player = null)
		{
			Prepare(GameData.instance.GetAsset<Building>(building), player);
		}
		
		/// <summary>
		/// Throws on a null prefab. The Building on the optional context object becomes the hub,
		/// and the hub is told through SendMessage that building has started.
		/// </summary>
		public void Prepare(Building prefab, Player player = null, Action<Building> builtCallback = null, GameObject context = null)
		{
			if (prefab == null)
				throw new NullReferenceException("Cannot start building with null as prefab");

			if (onlyAllowedBuilding != null && prefab != onlyAllowedBuilding)
			{
				return;
			}
			
			this.context.hub = context?.GetComponent<Building>();
			if (this.context.hub != null)
			{
				this.context.hub.SendMessage("OnStartBuildingInBuildMode", SendMessageOptions.DontRequireReceiver);
			}

			currentPrefab = prefab;
			this.builtCallback = builtCallback;
			// Only standalone buildings with a Road connection get an automatic starting rotation.
			// The rotation is picked so the road connection ends up facing North.
			if(currentPrefab.module == null && currentPrefab.connectionManager != null)
			{
				var connection = currentPrefab.connectionManager.connections.FirstOrDefault(c => c.network == "Road");
				if (connection != null)
				{
					// Both directions are turned into world vectors. The rotation that carries the
					// connection's facing onto North's facing is then turned back into a
					// Direction.
					var dir = Tile.GetRotation(connection.direction) * Vector3.forward;
					var nd = Tile.GetRotation(Direction.North) * Vector3.forward;
					rotation = (Direction) Tile.GetDirection(Quaternion.FromToRotation(dir, nd));
				}
			}
		}

		/// <summary>
		/// The visual has to exist before the placement validator can be looked up among its
		/// children.
		/// </summary>
		public override void StartMode()
		{
			base.StartMode();
			InitVisualization();
			_placementValidator = currentVisual.GetComponentInChildren<BuildingPlacementValidator>();
		}
		
		protected virtual void InitVisualization()
		{
			// The visual is created facing South. _UpdatePreview then turns it toward the current
			// rotation on every frame.
			currentVisual = Building.CreateTemporaryVisualization(currentPrefab, Direction.South);
			currentHolo = new GameObject("BuildingHolo");
			var meshFilter = currentHolo.AddComponent<MeshFilter>();
			var meshRenderer = currentHolo.AddComponent<MeshRenderer>();
			// Marked dynamic because UpdateHolo rebuilds the whole mesh on every preview.
			holoMesh = new Mesh();
			holoMesh.MarkDynamic();
			meshFilter.sharedMesh = holoMesh;
			meshRenderer.sharedMaterial = holoMaterialInstance;
			var inertia = currentVisual.AddComponent<SpringInertia>();
			inertia.stiffness = springStiffness;
			inertia.damping = springDamping;
			inertia.inertiaStrength = inertiaStrength;
		}

		/// <summary>
		/// Ignored during the falling animation, so a placement in progress always reaches _Finish.
		/// Otherwise it clears the hub highlight, destroys the visuals, empties the preview layers,
		/// resets the context and hides all three UI panels.
		/// </summary>
		public override void StopMode()
		{
			if (isCurrentlyAnimatingFalling) return;
			
			base.StopMode();
			if (context.hub != null)
			{
				OpenContextBasedUIOnClick open = context.hub?.GetComponent<OpenContextBasedUIOnClick>();
				BuildingOutline outline = context.hub.GetComponent<BuildingOutline>();
				if (outline && open.alreadyExistingUI == null)
				{
					outline.ToggleHighlight(false);
				}
			}
			context.hub?.SendMessage("OnStopBuildingInBuildMode", SendMessageOptions.DontRequireReceiver);
			if (currentVisual != null)
				Utils.Destroy(currentVisual);
			if (currentHolo != null)
				Utils.Destroy(currentHolo);

			if (currentPrefab != null && currentPrefab.connectionManager != null)
			{
				// clear tile highlightgin for building connections
				foreach (Connection connection in currentPrefab.connectionManager.connections)
				{
					ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(connection.network);
					if (network)
					{
						ConnectivityNetworkLayer wantedLayer = network.layers.FirstOrDefault(l => l.name == connectivityTilesPreviewLayer);
						if (wantedLayer)
						{
							wantedLayer.RemoveAllTiles();
						}
					}
				}

			}
			if (SimpleTooltip.instance && SimpleTooltip.instance.gameObject.activeSelf)
			{
				SimpleTooltip.CloseTooltip();
			}
			context.recipeToSelectAtStart = null;
			context.hub = null;
			currentPrefab = null;
			// Disabling the component triggers OnDisable, which removes the input block handler.
			enabled = false;
			
			ui.SetActive(false);
			uiRotateOnly.SetActive(false);
			uiWithModules.SetActive(false);
		}

		protected override string billDescription => $"Built {currentPrefab.buildingName}";

		/// <summary>
		/// An off-map tile fails with a null message. Without a validator, any on-map tile is
		/// accepted.
		/// </summary>
		protected override bool Validate(out string str)
		{
			str = null;
			if(!Tile.IsValid(_tileX, _tileY))
				return false;
			
			if (_placementValidator &&
			    !_placementValidator.ValidatePlacement(currentPrefab, Player.localPlayer, context, _tileIndex, rotation, _affectedIndices))
			{
				str = _placementValidator.GetValidationError();
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// The cost depends on the tile index as well as the prefab, so it can differ from tile to
		/// tile.
		/// </summary>
		protected override double GetBuildCost()
		{
			return this.currentPrefab.GetCostForActor(Player.localPlayer, this._tileIndex);
		}

		/// <summary>
		/// Construction is deferred until the falling animation in UpdateScriptedFalling lands.
		/// </summary>
		protected override void Finish()
		{
			StartScriptedFalling();
		}

		/// <summary>
		/// The order matters. Will-be-built receivers on the prefab run before Create; the cost is
		/// charged after Create, from the local player to the State agent; OnBuilt and the callback
		/// run after that; only at the end does the method decide whether to keep building.
		/// </summary>
		private void _Finish()
		{
			Building building = null;
			Utils.Invoke<Building, IBuildingWillBeBuiltCallbackReceiver>(currentPrefab,
				(x, y) => x.OnWillBeBuilt(Player.localPlayer, y, _tileX, _tileY, rotation));
			building = Building.Create(currentPrefab, _tileX, _tileY, rotation, Player.localPlayer, this.context.hub?.gameObject);
			SelectStartingRecipe(building);
			if (currentPrefab.GetComponent<Module>() == null)
			{
				ManagerBehaviour<CameraManager>.instance.activeMode.Shake(Vector2.up);
			}

			if (building.buildingOwner == Player.localPlayer && CachedManagerBehaviour<AnalyticsManager>.instance)
			{
				CachedManagerBehaviour<AnalyticsManager>.instance.BuidingConstructed(building);
				if (building.category.IsInCategory(CachedManagerBehaviour<AnalyticsManager>.instance.carFacilityCategory))
				{
					CachedManagerBehaviour<AnalyticsManager>.instance.CarFactoryConstructed(building);
				}
			}

			OnSomethingWasBuilt?.Invoke(building);
			PlayPlacementVisualEffect(building);
			// This runs before any StopMode call below, so currentPrefab and _tileIndex still
			// describe this placement.
			var cost = GetBuildCost();
			
			ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(
				Player.localPlayer.Get<IMoneyAgent>(),
				State.instance.Get<IMoneyAgent>(),
				cost,
				ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory,
				building.transform.position);
			
			PlayPlacementClip(building);

			Utils.Invoke<Building, IBuildingBuiltCallbackReceiver>(building, (x, y) => x.OnBuilt(y));
			builtCallback?.Invoke(building);

			ModuleOwner moduleOwner = building.GetComponent<ModuleOwner>();
			var buildModeInfo = currentPrefab.GetComponent<IBuildModeInfo>();
			// Keep building only while the button is held, the prefab allows duplicates, and no
			// tutorial is active.
			bool keepBuilding = InputManager.GetButton(keepBuildingButton) &&
			                    (buildModeInfo == null || buildModeInfo.CanBeDuplicated()) &&
			                    !ManagerBehaviour<TutorialManager>.instance.isTutorialActive;

			
			/* BUILDING MODULE */

			
			bool context = this.context.hub != null;
			// A building that owns modules moves straight into module placement, or opens the
			// context UI if it cannot build modules.
			if (moduleOwner != null)
			{
				if (moduleOwner.canBuildModules)
				{
					StopMode();
					moduleOwner.StartBuildNode();
				}
				else
				{
					OpenContextUI();
					StopMode();
				}
			}

			/* BUILDING ON-TOP OF THING */
			else if (context)
			{
				ModuleOwner connectedOwner = this.context.hub?.moduleOwner;
				if (connectedOwner != null && connectedOwner.canBuildModules)
				{
					StopMode();
					connectedOwner.StartBuildNode();
				}
				else if (keepBuilding)
				{
					// The hub's prefab is read before StopMode and PrepareAndStart, since StopMode
					// clears the context and Prepare replaces it with the one passed in, which is
					// null here.
					var hub = this.context.hub ? this.context.hub.GetComponent<Building>().prefab : null;
					StopMode();

					if (hub)
					{
						PrepareAndStart(hub);
					}
				}
				else
				{
					OpenContextUI();
					StopMode();
				}
			}

			/* DEFAULT BUILDING */
			else if (!keepBuilding)
			{
				StopMode();
			}
			
			// Uses the newly created building and the tiles of this placement, after whatever
			// StopMode or restart took place above.
			var action = new BuildingPlacedGameAction(building, _affectedIndices);
			NotifyGameActionPerformed(action);
		}

		/// <summary>
		/// Applies the recipe from the context only if the new building's RecipeUser lists it and
		/// the local player has it unlocked.
		/// </summary>
		private void SelectStartingRecipe(Building building)
		{
			if (context.recipeToSelectAtStart != null)
			{
				Recipe recipe = context.recipeToSelectAtStart;
				RecipeUser hub = building.GetComponent<RecipeUser>();
				if (hub && hub.availableRecipes.Contains(recipe) &&
				    Player.localPlayer.techTree.IsRecipeUnlocked(recipe))
				{
					hub.currentRecipe = context.recipeToSelectAtStart;
				}
			}
		}

		/// <summary>
		/// Dust spreads over the building's collider footprint. For a 4 by 4 collider the shape
		/// scale is (1, 1, 1) and the burst is (8 + 8) / 16 * 100 = 100 particles. For 7 by 4 it is
		/// (2, 1, 1) and 137.
		/// </summary>
		private void PlayPlacementVisualEffect(Building building)
		{
			if (!currentPrefab.spawnDust)
				return;

			BoxCollider slot = building.GetComponent<BoxCollider>();
			Vector3 spawnPos = slot.bounds.center;
			spawnPos.y = building.transform.position.y;
			ParticleSystem particle = Instantiate(currentPrefab.spawnDust, spawnPos, building.transform.rotation);
			ParticleSystem.ShapeModule shape = particle.shape;
			shape.scale = new Vector3((slot.size.x-1f) / 3, (slot.size.z-1) / 3, 1);
			int amount = (int)((slot.size.x * 2 + slot.size.z * 2) / 16 * 100);
			ParticleSystem.EmissionModule em = particle.emission;
			em.SetBurst(0, new ParticleSystem.Burst(0, amount));
			particle.Play();
		}

		private void NotifyGameActionPerformed(object action)
		{
			var @event = new GameActionPerformedEvent(action, Player.localPlayer);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(@event);
		}
		
		/// <summary>
		/// Does nothing during the fall, so the tile and the rotation used by _Finish stay fixed
		/// once placement starts.
		/// </summary>
		protected override void UpdateInput()
		{
			if (isCurrentlyAnimatingFalling) return;
			
			_tileX = MousePos.tileX;
			_tileY = MousePos.tileY;
			_tileIndex = MousePos.tileIndex;
			HandleRotationInput();

			_affectedIndices.Clear();
			currentPrefab.topology.GetAffectedTiles(_tileIndex, rotation, _affectedIndices);
		}
		
		/// <summary>
		/// Describes the pending placement with the prefab, since no building exists yet.
		/// </summary>
		protected override object GetGameAction()
		{
			return new BuildingPlacedGameAction(currentPrefab, _affectedIndices);
		}
		
		/// <summary>
		/// Green or red depending on validity, followed by a full preview refresh.
		/// </summary>
		protected override void UpdatePreview(bool valid)
		{
			holoMaterialInstance.color = valid ? okayColor : errorColor;
			_UpdatePreview();
		}
		
		/// <summary>
		/// Over UI only the panels are updated, and base.Update is skipped entirely.
		/// </summary>
		public override void Update()
		{
			if (isCurrentlyAnimatingFalling)
			{
				UpdateScriptedFalling();
				return;
			}
			if (currentPrefab == null)
				return;

			if (Utils.IsPointerOverUI())
			{
				// not using the same _UpdatePreview because it breaks the highlights
				UpdateUi();
				return;
			}
			
			base.Update();
		}

		private void StartScriptedFalling()
		{
			isCurrentlyAnimatingFalling = true;
			// The target is heightOffset below the hover position, which is the ground or water
			// height computed in _UpdatePreview.
			fallingTarget = currentVisual.transform.position - Vector3.up * heightOffset;
		}

		private void UpdateScriptedFalling()
		{
			// Unscaled time keeps the fall running while the game is paused. At 60 fps with
			// fallingSpeed 7, each frame covers about 12% of the remaining distance, until it is
			// within 0.01.
			currentVisual.transform.position = Vector3.Lerp(currentVisual.transform.position, fallingTarget, Time.unscaledDeltaTime * fallingSpeed);
			if(Vector3.Distance(currentVisual.transform.position, fallingTarget) <= 0.01f)
			{
				isCurrentlyAnimatingFalling = false;
				_Finish();
			}
		}
		
		/// <summary>
		/// Groups the visible connections by network; each entry holds the tiles, their
		/// connectivity bytes and one tier per tile. For each network with a preview layer, the
		/// layer is cleared, the paths are placed if valid, and tiers are written. Pooled
		/// collections are borrowed and returned on each call.
		/// </summary>
		private void UpdateConnectivityTilesPreview(int x, int y)
		{
			Dictionary<ConnectivityNetwork, ICollection<Tuple<List<int>, byte[], int[]>>> previewData = DictionaryPool<ConnectivityNetwork, ICollection<Tuple<List<int>, byte[], int[]>>>.Get();
			var connectionManager = currentPrefab.connectionManager;
			for (var i = 0; connectionManager != null && i < connectionManager.connections.Length; i++)
			{
				var connection = connectionManager.connections[i];
				if (connection.invisible)
					continue;
				
				var tiles = connection.GetConnectionTiles(x, y, rotation);
				var connectivities = connection.GetConnectivities(rotation);
				var tiers = new int[tiles.Count];
				for (int j = 0; j < tiers.Length; j++)
					tiers[j] = connection.tier;
				
				ConnectivityNetwork network = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(connection.network);
				if (!previewData.TryGetValue(network, out var list))
				{
					list = ListPool<Tuple<List<int>, byte[], int[]>>.Get();
					previewData[network] = list;
				}
				list.Add(new Tuple<List<int>, byte[], int[]>(tiles, connectivities, tiers));
			}

			foreach (var pair in previewData)
			{
				var network = pair.Key;
				ConnectivityNetworkLayer wantedLayer = network.layers.FirstOrDefault(l => l.name == connectivityTilesPreviewLayer);
				if (wantedLayer)
				{
					wantedLayer.RemoveAllTiles();
					foreach (var tuple in pair.Value)
					{
						if (wantedLayer.ValidatePathPlacement(tuple.obj1, out _))
						{
							wantedLayer.PlacePath(tuple.obj1, null, tuple.obj2, ConnectivityNetworkLayer.PlaceOptions.NONE);
						}
						TierModule tier = wantedLayer.GetComponent<TierModule>();
						if (tier)
						{
							for (int i = 0; i < tuple.obj1.Count; i++)
							{
								var tile = tuple.obj1[i];
								// Tier writing stops at the first off-map tile of a path.
								if (!Tile.IsValid(Tile.GetCoordinates(tile)))
									break;
								
								byte t = 0;
								if (i < tuple.obj3.Length)
								{
									t = (byte) tuple.obj3[i];
								}
								else
								{
									Debug.Log("No tier data in previewData, network: " + network.networkName);
								}

								tier.SetTier(tuple.obj1[i], t);
							}
						}
					}

					ListPool<Tuple<List<int>, byte[], int[]>>.Return((List<Tuple<List<int>, byte[], int[]>>) pair.Value);
				}
			}
			DictionaryPool<ConnectivityNetwork, ICollection<Tuple<List<int>, byte[], int[]>>>.Return(previewData);
		}

		/// <summary>
		/// Builds one flat face per affected tile, using pooled lists that are returned at the end.
		/// </summary>
		private void UpdateHolo()
		{
			var verts = ListPool<Vector3>.Get();
			var normals = ListPool<Vector3>.Get();
			var uvs = ListPool<Vector2>.Get();
			var indices = ListPool<int>.Get();
			foreach (var index in _affectedIndices)
			{
				Tile.GetCoordinates(index, out var x, out var y);
				TerrainHelper.GenerateTileFaces(x, y, verts, normals, uvs, indices);
			}
			
			// lift it above the ground a bit to avoid z-fighting
			for(var i = 0; i < verts.Count; i++)
			{
				var v = verts[i];
				v.y += 0.05f;
				verts[i] = v;
			}
			
			holoMesh.SetVertices(verts);
			holoMesh.SetNormals(normals);
			holoMesh.SetUVs(0, uvs);
			holoMesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
			holoMesh.RecalculateNormals();
			holoMesh.RecalculateBounds();
			// Passing false keeps the mesh readable, so it can be rebuilt on the next preview.
			holoMesh.UploadMeshData(false);
			ListPool<Vector3>.Return(verts);
			ListPool<Vector3>.Return(normals);
			ListPool<Vector2>.Return(uvs);
			ListPool<int>.Return(indices);
		}

		private void _UpdatePreview()
		{
			UpdateUi();
			UpdateHolo();
			UpdateConnectivityTilesPreview(_tileX, _tileY);

			// The visual hovers above the highest covered tile or the water level. For tiles at
			// 2.0 and 3.5, water at 3 and heightOffset 1, that gives y = 4.5.
			var maxHeight = 0f;
			foreach (var i in _affectedIndices)
			{
				if (!Tile.IsValid(i))
					continue;
				var p = World.Pos(i);
				if (maxHeight < p.y)
					maxHeight = p.y;
			}

			var pos = World.Pos(_tileX, _tileY);
			pos.y = Mathf.Max(maxHeight, World.Water.waterLevel) + heightOffset;
			currentVisual.transform.position = pos;

			// Only the yaw is eased, by 40% of the gap per frame. A turn from 0 to 90 degrees
			// reaches 36 degrees on the first frame.
			var rot = Tile.GetRotation((byte) rotation);
			currentVisual.transform.rotation = Quaternion.Euler(new Vector3(currentVisual.transform.eulerAngles.x, Mathf.LerpAngle(currentVisual.transform.eulerAngles.y, rot.eulerAngles.y, 0.4f), currentVisual.transform.eulerAngles.z));
		}
		
		/// <summary>
		/// Shows one of three hint panels: rotate-only for non-duplicable prefabs, the module panel
		/// for module owners or hub placements, and the plain panel otherwise. The panels sit at
		/// the covered tile nearest the camera, or at the pointer if no covered tile is valid.
		/// </summary>
		private void UpdateUi()
		{
			if (Utils.IsPointerOverUI())
			{
				ui.SetActive(false);
				uiRotateOnly.SetActive(false);
				uiWithModules.SetActive(false);
				return;
			}
			
			IBuildModeInfo info = currentPrefab.GetComponent<IBuildModeInfo>();
			var noDuplication = info != null && !info.CanBeDuplicated();
			var moduleBuilding = currentPrefab.GetComponent<ModuleOwner>() || context.hub;
			ui.SetActive(!noDuplication && !moduleBuilding);
			uiRotateOnly.SetActive(noDuplication);
			uiWithModules.SetActive(!noDuplication && moduleBuilding);

			var closestPoint = _affectedIndices.Where(i => Tile.IsValid(i))
				.Select(i =>
				{
					var pos = World.Pos(i);
					var distance = Vector3.Distance(pos, CameraManager.instance.transform.position);
					return new Tuple<float, Vector3>(distance, pos);
				}).OrderBy(t => t.obj1).FirstOrDefault();
			
			
			if(closestPoint == null)
				ui.transform.position = InputManager.pointerPosition;
			else
				ui.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, closestPoint.obj2);
			uiRotateOnly.transform.position = ui.transform.position;
			uiWithModules.transform.position = ui.transform.position;
		}
		
		/// <summary>
		/// The rotate button steps by -1, and the mouse axis steps by its sign when the option
		/// allows it. The result wraps, so 0 with the button becomes 3 and 3 plus one becomes 0.
		/// </summary>
		private void HandleRotationInput()
		{
			var rot = InputManager.GetButtonDown(_rotateButton);
			var rotAxis = InputManager.GetAxisRaw(rotateBuildingAxis);
			if (!GameOptions.mouseBuildingRotation)
				rotAxis = 0;
			
			if(!rot && Mathf.Approximately(rotAxis, 0))
				return;

			int add;
			if(rot)
				add = -1;
			else
				add = (int)Mathf.Sign(rotAxis);
			
			var newRot = (byte)rotation + add;
			if (newRot < 0)
				newRot = 3;
			else if (newRot > 3)
				newRot = 0;
			rotation = (Direction) (byte) newRot;

			PlayRotateClip();
		}

		private void PlayPlacementClip(Building building)
		{
			if(ManagerBehaviour<AudioManager>.instance)
			{
				ManagerBehaviour<AudioManager>.instance.PlayBuildingPlacementClip(building);
			}
		}

		private void PlayRotateClip()
		{
			if (ManagerBehaviour<AudioManager>.instance)
			{
				ManagerBehaviour<AudioManager>.instance.PlayBuildingRotateClip();
			}
		}

		private void OpenContextUI()
		{
			OpenContextBasedUIOnClick open = context.hub?.GetComponent<OpenContextBasedUIOnClick>();
			if (open != null)
			{
				open.Open();
			}
		}
		
		/// <summary>
		/// The rotate inputs are blocked only while the mode is enabled, and OnDisable removes the
		/// same pair.
		/// </summary>
		public override void OnEnable()
		{
			base.OnEnable();
			InputManager.instance.SetBlockHandler(this, _rotateButton, rotateBuildingAxis);
		}

		public override void OnDisable()
		{
			base.OnDisable();
			InputManager.instance.RemoveBlockHandler(this, _rotateButton, rotateBuildingAxis);
		}

		public bool ShouldBlock(InputButton button)
		{
			// always blocked when the mode is active, since it doesnt really need any mouse interactibity anyway
			// also if i listed specific ones it would result in block only if ui is active, which i feel is not good solution, since some actions do need to be blocked all the time this mode is active
			return true;
		}
		
		/// <summary>
		/// Destroys the material copy made in Awake.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			if(holoMaterialInstance)
				Destroy(holoMaterialInstance);
		}
	}
}
