/*
 * This edit mode lets the local player reshape terrain. The player selects a rectangle of tile
 * edges, then either flattens it to the start edge's height or raises or lowers it by a dragged
 * number of levels. The state moves from PREVIEW (a hover marker), to SELECTING (a drag while the
 * left button is held), to RAISELOWER (vertical mouse movement sets the offset). Each frame it
 * asks World.Terraforming for the changed edges and regions, then prices, validates and previews
 * them and updates the tooltip. Applying a change charges the cost to the state. If the cost is
 * above notificationThreshold, a confirmation popup comes first and freezes the mouse position
 * while it is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	public class TerraformingEditMode : EditMode
	{
		private enum TerraformingState
		{
			PREVIEW,
			SELECTING,
			RAISELOWER,
			PAUSED
		}

		/// <summary>
		/// Objects currently drawn with blockedMaterial. They are restored and the list is emptied
		/// whenever a preparation succeeds, and again on disable.
		/// </summary>
		private readonly List<GameObject> _blockingObjects = new List<GameObject>();
		private readonly ReplaceMaterialHelper _replaceMaterial = new ReplaceMaterialHelper();

		public float scale = .1f;

		/// <summary>
		/// Edges inside the rectangle spanned by _startEdge and _endEdge, rebuilt every selecting
		/// or raise/lower frame.
		/// </summary>
		private List<int> selectedEdges = new List<int>();
		/// <summary>
		/// The last validated target height for each changed edge index. This is what gets applied
		/// and what the previews and markers read; it only changes when validation passes.
		/// </summary>
		private Dictionary<int, byte> _modifiedEdges = new Dictionary<int, byte>();
		private readonly List<int> _modifiedRegions = new List<int>();

		public double terraformCostPerHeightUnit = 100.0;

		private static TerraformingEditMode _instance;
		/// <summary>
		/// Found in the scene on first access and cached after that.
		/// </summary>
		public static TerraformingEditMode instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<TerraformingEditMode>();
				}

				return _instance;
			}
		}

		[FormerlySerializedAs("sphereMesh")]
		public Mesh edgeSelectionMesh;

		[FormerlySerializedAs("sphereMaterial")]
		public Material edgeSelectionMaterial;

		[FormerlySerializedAs("previewMaterial")]
		public Material regionMaterial;

		public Material waterMaterial;
		public Material blockedMaterial;

		public Texture2D raiseLowerCursor;
		public Texture2D flattenCursor;

		[SerializeField]
		private string _terrainCollisionMask = "WorldPerfect";

		protected override bool updateIfPointerOverUI
		{
			get
			{
				return true;
			}
		}

		public Stat terraformingStat;
		public AudioEvent terraformAudioEvent;
		public double notificationThreshold;

		public ConfirmationPopup confirmationPopup;

		protected override void Awake()
		{
			base.Awake();
			// Turns the layer name into the bit mask that UpdateRaiseLower uses for its terrain
			// raycast.
			_terrainCollisionMaskIndex = LayerMask.GetMask(_terrainCollisionMask);

			confirmationPopup.popupClosed += OnTerraformPopup;
		}

		public override void OnDestroy()
		{
			confirmationPopup.popupClosed -= OnTerraformPopup;
			base.OnDestroy();
		}

		public override void OnEnable()
		{
			// The cursor is chosen from the mode when the mode is enabled, so changing the mode
			// later does not update it here.
			customCursor = mode == TerraformingMode.FLATTEN ? flattenCursor : raiseLowerCursor;

			base.OnEnable();
			ResetState();
		}

		public override void OnDisable()
		{
			base.OnDisable();
			ResetState();
			ClearBlockedObjects();
		}

		protected override object GetGameAction()
		{
			return null;
		}

		protected override void UpdateInput()
		{
			// Every region is made visible each frame. UpdateRegionPreview then hides only the
			// regions it draws previews for, so regions that leave the selection reappear.
			World.Visuals.SetAllRegionRenderVisibility(true);

			// PAUSED has no case, so no input is handled in that state.
			switch (state)
			{
				case TerraformingState.PREVIEW:
					UpdateInputPreview();
					break;
				case TerraformingState.SELECTING:
					UpdateInputSelecting();
					break;
				case TerraformingState.RAISELOWER:
					UpdateRaiseLower();
					break;
			}
		}

		private void UpdateInputPreview()
		{
			if (Input.GetMouseButtonDown(0))
			{
				state = TerraformingState.SELECTING;
				// This runs in the same frame so the edge under the click becomes the start edge
				// straight away.
				UpdateInputSelecting();
			}
			else
			{
				int tileEdge = GetCurrentTileEdge();
				Vector3 pos = TileEdge.GetWorldspace(tileEdge);
				Graphics.DrawMesh(edgeSelectionMesh, Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one * scale), edgeSelectionMaterial, gameObject.layer);
			}
		}

		private void UpdateInputSelecting()
		{
			// The start edge is taken only once. The end edge follows the mouse while the button
			// is held and input is not paused, then stays fixed after release.
			if (_startEdge == null || (!isPaused && Input.GetMouseButton(0)))
			{
				if (_startEdge == null)
				{
					_startEdge = GetCurrentTileEdge();
				}

				_endEdge = GetCurrentTileEdge();
			}

			selectedEdges.Clear();
			TileEdge.GetAllEdgesRect(_startEdge.Value, _endEdge.Value, selectedEdges);

			UpdateTerrformingOperationAndPreviews();

			if (Input.GetMouseButtonUp(0))
			{
				// On release, an invalid selection is dropped, FLATTEN applies at once (or asks
				// for confirmation), and OFFSET moves to RAISELOWER with the rectangle fixed.
				if (!validated)
				{
					ResetState();
				}
				else if (mode == TerraformingMode.FLATTEN)
				{
					Terraform();
				}
				else
				{
					StartRaiseLower();
				}
			}
		}

		private void StartRaiseLower()
		{
			raiseLowerStartPos = InputManager.pointerPosition;
			state = TerraformingState.RAISELOWER;

			prevHeightOffset = 0;
			heightOffset = 0;
		}

		private void UpdateRaiseLower()
		{
			// A ray through the screen point where the drag started hits the terrain layers. The
			// current mouse ray is sampled at the same distance, and the vertical difference
			// divided by levelHeight is truncated toward zero. For example, with levelHeight 0.5,
			// a 1.3 unit rise gives 2.6, which becomes offset 2.
			if (Physics.Raycast(Camera.main.ScreenPointToRay(raiseLowerStartPos), out RaycastHit hit, float.PositiveInfinity, _terrainCollisionMaskIndex))
			{
				float distance = hit.distance;
				float height = hit.point.y;

				var mouseRay = Camera.main.ScreenPointToRay(GetMousePosition());

				float currentHeight = mouseRay.GetPoint(distance).y;

				heightOffset = (int) ((currentHeight - height) / World.Height.levelHeight);
			}

			UpdateTerrformingOperationAndPreviews();

			// In RAISELOWER, a second click applies the offset, as long as it is valid and no
			// popup is open.
			if (validated && Input.GetMouseButtonDown(0) && !isPaused)
			{
				Terraform();
			}
		}

		private void UpdateTerrformingOperationAndPreviews()
		{
			// These are pooled scratch containers. Their contents are copied into the fields only
			// when validation passes, and they are returned at the end.
			Dictionary<int, byte> modifiedEdges = DictionaryPool<int, byte>.Get();
			List<int> modifiedRegions = ListPool<int>.Get();

			int height = GetHeightLevel();
			// Validate narrows this range when a height fails. A failing positive height becomes
			// the upper bound, and any other failing height becomes the lower bound. ResetState
			// widens the range back to all ints.
			height = Mathf.Clamp(height, _minValidHeight, _maxValidHeight);

			bool result = World.Terraforming.PrepareTerraformingOperation(selectedEdges, height, mode, modifiedEdges, modifiedRegions);

			if (!result)
			{
				validated = false;
				// When preparation fails, nothing is drawn this frame apart from the failure
				// tooltip, because the previews and markers are only drawn in the other branch.
				validationFailReason = LocalizedTextTable.instance.cannotTerraform;
			}
			else
			{
				ClearBlockedObjects();
				// The cost has to be computed before Validate, because Validate checks whether the
				// local player can afford currentCost.
				UpdateCost(modifiedEdges);
				validated = Validate(out validationFailReason, modifiedEdges, height);

				if (validated)
				{
					_modifiedEdges.Clear();
					_modifiedRegions.Clear();

					for (int i = 0; i < modifiedRegions.Count; i++)
					{
						_modifiedRegions.Add(modifiedRegions[i]);
					}

					foreach (KeyValuePair<int, byte> pair in modifiedEdges)
					{
						_modifiedEdges.Add(pair.Key, pair.Value);
					}
				}

				// Region meshes are rebuilt only when the rectangle or the offset changed since
				// the last successful frame. Otherwise the cached meshes are drawn again.
				bool regenerateAllRegionPreviews = !_prevStartEdge.HasValue || !_prevEndEdge.HasValue || _startEdge.Value != _prevStartEdge.Value || _endEdge.Value != _prevEndEdge.Value || prevHeightOffset != heightOffset;
				UpdateRegionPreview(regenerateAllRegionPreviews);

				foreach (GameObject blockingObject in _blockingObjects)
				{
					_replaceMaterial.ReplaceMaterial(blockingObject, blockedMaterial);
				}

				_prevStartEdge = _startEdge;
				_prevEndEdge = _endEdge;
				prevHeightOffset = heightOffset;

				RenderSelection();
			}

			UpdateTooltip();
			DictionaryPool<int, byte>.Return(modifiedEdges);
			ListPool<int>.Return(modifiedRegions);
		}


		private void OnTerraformPopup(bool terraform)
		{
			// Confirming with no pending edges applies nothing. In every case the selection is
			// reset and input resumes.
			if (terraform && _modifiedEdges.Count > 0)
			{
				TerraformImmediate(_modifiedEdges, currentCost);
			}

			ResetState();
			isPaused = false;
		}

		private void Terraform()
		{
			// For example, with a threshold of 1000 and a cost of 1200.7, the popup shows 1200 and
			// input pauses until OnTerraformPopup runs.
			if (currentCost > notificationThreshold)
			{
				isPaused = true;
				confirmationPopup.Show(this, TileEdge.GetWorldspace(GetCurrentTileEdge()), (int)currentCost);
				return;
			}

			TerraformImmediate(_modifiedEdges, currentCost);
		}

		/// <summary>
		/// Writes the edge heights to the world, pays the cost from the local player to the state
		/// under the building construction category, records the stat, resets the selection, and
		/// plays the sound if one is set.
		/// </summary>
		private void TerraformImmediate(Dictionary<int, byte> modifiedEdges, double cost)
		{
			World.Terraforming.Terraform(modifiedEdges);

			MoneyManager.instance.EasyMoneySend(Player.localPlayer.Get<IMoneyAgent>(), State.instance.Get<IMoneyAgent>(), cost, MoneyManager.instance.buildingConstructionCategory);

			terraformingStat.SetValue(1, true, true);

			ResetState();

			if (terraformAudioEvent)
			{
				SoundManager.instance.PlayOneShot(terraformAudioEvent, gameOptionType: GameOptions.soundEffectsValue);
			}
		}

		/// <summary>
		/// The cost is the sum, over the changed edges, of the height difference in levels times
		/// terraformCostPerHeightUnit times the player's modifier for that region. For example,
		/// raising an edge from 3 to 5 where the modifier is 1.5 costs 2 × 100 × 1.5 = 300. Edges
		/// that do not map to a valid tile add nothing.
		/// </summary>
		private void UpdateCost(Dictionary<int, byte> edges)
		{
			RegionManager regionManager = RegionManager.instance;

			currentCost = 0.0;

			foreach (KeyValuePair<int, byte> pair in edges)
			{
				int edgeIndex = pair.Key;
				byte newEdgeHeight = pair.Value;

				byte existingEdgeHeight = World.Height.GetEdgeHeight(edgeIndex);

				TileEdge.GetCoordinates(edgeIndex, out int x, out int y);

				int tileIndex = Tile.GetIndex(x, y);

				if (Tile.IsValid(tileIndex))
				{
					Region region = regionManager.GetRegionByTile(tileIndex);
					int unitCount = Mathf.Abs(existingEdgeHeight - newEdgeHeight);
					currentCost += unitCount * terraformCostPerHeightUnit * Player.localPlayer.modifiers.GetTerraformingCostModifier(region);
				}
			}
		}

		/// <summary>
		/// The parameter hides the field of the same name and holds this frame's candidate edges.
		/// Every tile touching a changed edge is checked. Network visualizations are collected on
		/// all tiles, even after a failure, so every one of them is highlighted. The block and
		/// permit checks stop at the first failure.
		/// </summary>
		private bool Validate(out string reason, Dictionary<int, byte> _modifiedEdges, int height)
		{
			reason = null;

			var tilesValidationSet = HashSetPool<int>.Get();

			foreach (KeyValuePair<int, byte> pair in _modifiedEdges)
			{
				int edgeIndex = pair.Key;
				TileEdge.GetTilesOnEdge(edgeIndex, tilesValidationSet);
			}

			bool valid = true;

			foreach (int tileIndex in tilesValidationSet)
			{
				foreach (ConnectivityNetwork network in ConnectivityNetworkManager.instance.networks.Values)
				{
					if (network != null && network.realityLayer != null)
					{
						GameObject viz = network.realityLayer.viz.GetVisualization(tileIndex);

						if (viz)
						{
							_blockingObjects.Add(viz);
							reason = LocalizedTextTable.instance.terraformingBlocked;
							valid = false;
							break;
						}
					}
				}

				if (valid)
				{
					if (World.Block.IsBlocked(tileIndex, BlockReason.CantTerraform))
					{
						reason = LocalizedTextTable.instance.terraformingBlocked;
						valid = false;

						CollectBlockingObject(tileIndex);
					}

					if (valid && !PermitManager.instance.CanTerraformAt(Player.localPlayer, tileIndex))
					{
						reason = LocalizedTextTable.instance.missingPermit;
						valid = false;
					}
				}
			}

			HashSetPool<int>.Return(tilesValidationSet);

			if (valid)
			{
				// When there are no scenario parameters, bankruptcy rules are treated as on.
				bool bankruptcy = ScenarioManager.instance.scenarioParameters?.bankruptcy ?? true;
				if (bankruptcy && !Player.localPlayer.Get<IMoneyAgent>().CanPayWithoutGoingNegative(currentCost))
				{
					reason = LocalizedTextTable.instance.cannotAfford;
					valid = false;
				}
			}

			if (!valid)
			{
				if (height > 0)
				{
					_maxValidHeight = height;
				}
				else
				{
					_minValidHeight = height;
				}
			}

			return valid;
		}

		private void ClearBlockedObjects()
		{
			_replaceMaterial.RestoreAll();
			_blockingObjects.Clear();
		}

		private void CollectBlockingObject(int tile)
		{
			// The blocking flags are checked in this order: building, then resource node, then any
			// network visualization. Only the first object found is highlighted.
			BlockReason blockReason = World.instance.block.blocked[tile];

			if ((blockReason & BlockReason.Building) != 0)
			{
				_blockingObjects.Add(BuildingManager.instance.GetBuilding(tile).gameObject);
				return;
			}

			if ((blockReason & BlockReason.ResourceNode) != 0)
			{
				_blockingObjects.Add(World.instance.resourceNodes.resourceNodes[tile].gameObject);
				return;
			}

			foreach (ConnectivityNetwork network in ConnectivityNetworkManager.instance.networks.Values)
			{
				if (network != null && network.realityLayer != null)
				{
					GameObject viz = network.realityLayer.viz.GetVisualization(tile);

					if (viz)
					{
						_blockingObjects.Add(viz);
						return;
					}
				}
			}

			Debug.LogError($"Cannot find blocking object at {tile}.");
		}

		/// <summary>
		/// FLATTEN targets the absolute height of the start edge, while OFFSET uses the relative
		/// heightOffset. Any other mode gives 0.
		/// </summary>
		private int GetHeightLevel()
		{
			int height = 0;
			switch (mode)
			{
				case TerraformingMode.FLATTEN:
					height = World.Height.GetEdgeHeight(_startEdge.Value);
					break;
				case TerraformingMode.OFFSET:
					height = heightOffset;
					break;
			}

			return height;
		}

		/// <summary>
		/// Returns the pending height if the edge is being changed, otherwise its current height,
		/// converted to world units.
		/// </summary>
		private float GetWorldspaceHeightAt(int edge)
		{
			if (!_modifiedEdges.TryGetValue(edge, out byte height))
			{
				height = World.Height.GetEdgeHeight(edge);
			}

			return height * World.Height.levelHeight;
		}

		private void RenderSelection()
		{
			if (selectedEdges == null || selectedEdges.Count == 0)
			{
				return;
			}

			MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

			if (!validated)
			{
				propertyBlock.SetColor("_Color", Color.red);
			}

			List<Matrix4x4> matrices = ListPool<Matrix4x4>.Get();

			for (int i = 0; i < selectedEdges.Count; i++)
			{
				Vector3 pos = TileEdge.GetWorldspace(selectedEdges[i]);
				pos.y = GetWorldspaceHeightAt(selectedEdges[i]);
				matrices.Add(Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one * scale));

				// Instancing Limitation
				if (matrices.Count >= 1023)
				{
					// Graphics.DrawMeshInstanced accepts at most 1023 matrices per call, so the
					// batch is drawn and cleared each time it reaches that size.
					_FlushSelectionRenderBuffer(matrices, propertyBlock);
				}
			}

			_FlushSelectionRenderBuffer(matrices, propertyBlock);

			ListPool<Matrix4x4>.Return(matrices);
		}

		private void _FlushSelectionRenderBuffer(List<Matrix4x4> matrices, MaterialPropertyBlock propertyBlock)
		{
			Graphics.DrawMeshInstanced(edgeSelectionMesh, 0, edgeSelectionMaterial, matrices, propertyBlock);

			matrices.Clear();
		}

#region Previews

		/// <summary>
		/// Each array holds one region's heights in a 33 by 33 grid, one more per side than the
		/// 32-tile region width used when placing previews.
		/// </summary>
		private readonly ObjectPool<byte[]> regionalHeightsArrayPool = new ObjectPool<byte[]>(() => new byte[33 * 33], null);

		private List<RegionPreview> previews = new List<RegionPreview>();
		/// <summary>
		/// The preview meshes for one changed region, stored at the same index as that region in
		/// _modifiedRegions.
		/// </summary>
		private struct RegionPreview
		{
			public Mesh regionMesh;
			public Mesh waterMesh;

			public RegionPreview(Mesh regionMesh, Mesh waterMesh)
			{
				this.regionMesh = regionMesh;
				this.waterMesh = waterMesh;
			}
		}

		private void UpdateRegionPreview(bool regenerate)
		{
			if (regionalBiomeArray == null)
			{
				regionalBiomeArray = new Biome[33 * 33];
			}

			// A change in region count also forces a rebuild, which keeps previews index-aligned
			// with _modifiedRegions for the drawing loop below.
			if (regenerate || previews.Count != _modifiedRegions.Count)
			{
				for (int i = 0; i < previews.Count; i++)
				{
					Destroy(previews[i].regionMesh);
					Destroy(previews[i].waterMesh);
				}

				previews.Clear();

				var dict = DictionaryPool<int, byte[]>.Get();
				var list = ListPool<int>.Get();

				for (int j = 0; j < _modifiedRegions.Count; j++)
				{
					int regionIndex = _modifiedRegions[j];

					Tile.GetRegionCoordinates(regionIndex, out int x, out int y);

					byte[] heights = regionalHeightsArrayPool.Get();

					World.Height.GetRegionHeights(x, y, heights);

					dict.Add(regionIndex, heights);
				}

				// The heights of all changed regions are gathered first, so TerraformPreview
				// receives them together with the pending edge heights.
				World.Terraforming.TerraformPreview(dict, _modifiedEdges);

				for (int i = 0; i < _modifiedRegions.Count; i++)
				{
					int regionIndex = _modifiedRegions[i];

					Tile.GetRegionCoordinates(regionIndex, out int x, out int y);

					Mesh regionMesh = World.Visuals.meshGenerator.Create(dict[regionIndex], World.Biomes.GetRegionBiomes(x, y, regionalBiomeArray), list);

					regionalHeightsArrayPool.Return(dict[regionIndex]);

					// The water mesh reuses regionalBiomeArray, which GetRegionBiomes filled on
					// the previous call, so these two calls must stay in this order.
					Mesh waterMesh = World.Visuals.meshGenerator.Create(dict[regionIndex], regionalBiomeArray, list, World.Water.waterLevel, true);

					previews.Add(new RegionPreview(regionMesh, waterMesh));
				}

				ListPool<int>.Return(list);
				DictionaryPool<int, byte[]>.Return(dict);
			}

			for (int i = 0; i < _modifiedRegions.Count; i++)
			{
				RegionPreview regionPreview = previews[i];

				Tile.GetRegionCoordinates(_modifiedRegions[i], out int x, out int y);

				// Hides the real region so only the preview is seen. UpdateInput makes it visible
				// again next frame.
				World.Visuals.SetRegionRenderVisibility(x, y, false);

				// The region origin is its coordinates times 32 tiles, shifted back half a tile;
				// for example, region (2,1) sits at (63.5, 0, 31.5).
				Vector3 adjust = new Vector3(x * 32 - .5f, 0, y * 32 - .5f);

				Graphics.DrawMesh(regionPreview.regionMesh, Matrix4x4.TRS(adjust, Quaternion.identity, Vector3.one), regionMaterial, 8);
				Graphics.DrawMesh(regionPreview.waterMesh, Matrix4x4.TRS(adjust, Quaternion.identity, Vector3.one), waterMaterial, 8);
			}
		}

#endregion

		private void UpdateTooltip()
		{
			if (!validated)
			{
				SimpleTooltip.OpenTooltip(validationFailReason, ManagerBehaviour<RectTransformMouseTrack>.instance.transform);
				return;
			}

			if (_startEdge != null && _endEdge != null)
			{
				TileEdge.GetCoordinates(_startEdge.Value, out int startX, out int startY);
				TileEdge.GetCoordinates(_endEdge.Value, out int endX, out int endY);

				int widthX = Mathf.Abs(startX - endX);
				int widthY = Mathf.Abs(startY - endY);

				// Shows the rectangle's extent in edge steps, the target level and the cost. For
				// example, corners (4,4) and (7,6) with offset 2 and a cost of 1234.5 give "3 x 2
				// x 2 - $1,235" in an English culture.
				SimpleTooltip.OpenTooltip($"{widthX} x {widthY} x {GetHeightLevel()} - ${currentCost:N0}", ManagerBehaviour<RectTransformMouseTrack>.instance.transform);
			}
		}

		/// <summary>
		/// Returns to PREVIEW. It cancels this mode's own open popup, clears the selection and
		/// pending changes, widens the valid height range, shows all regions again and closes the
		/// tooltip.
		/// </summary>
		private void ResetState()
		{
			if (confirmationPopup.visible && confirmationPopup.context == this)
			{
				confirmationPopup.Cancel();
			}

			state = TerraformingState.PREVIEW;

			_startEdge = null;
			_endEdge = null;
			_prevStartEdge = null;
			_prevEndEdge = null;

			selectedEdges.Clear();

			prevHeightOffset = 0;
			heightOffset = 0;

			_modifiedEdges.Clear();
			_modifiedRegions.Clear();

			_minValidHeight = int.MinValue;
			_maxValidHeight = int.MaxValue;

			World.Visuals.SetAllRegionRenderVisibility(true);
			SimpleTooltip.CloseTooltip();
		}

		protected override void _Update()
		{
		}

		private int GetCurrentTileEdge()
		{
			var ray = Camera.main.ScreenPointToRay(GetMousePosition());
			// The edges considered belong to the hovered tile, clamped one tile inside the map
			// border. The squared length of the cross product of the unit ray direction and p
			// minus the ray origin is the squared distance from p to the ray's line, so the
			// closest edge wins.
			int tileX = Mathf.Clamp(MousePos.tileX, 1, World.Size - 2);
			int tileY = Mathf.Clamp(MousePos.tileY, 1, World.Size - 2);
			var edges = ListPool<int>.Get();
			TileEdge.GetTileEdges(Tile.GetIndex(tileX, tileY), edges);
			int shortest = -1;
			float dist = float.MaxValue;

			for (int i = 0; i < edges.Count; i++)
			{
				var p = TileEdge.GetWorldspace(edges[i]);
				if (dist > Vector3.Cross(ray.direction, p - ray.origin).sqrMagnitude)
				{
					shortest = i;
					dist = Vector3.Cross(ray.direction, p - ray.origin).sqrMagnitude;
				}
			}

			int rv = edges[shortest];
			ListPool<int>.Return(edges);
			return rv;
		}

		private TerraformingState state;

		[SerializeField]
		private int? _startEdge;
		[SerializeField]
		private int? _endEdge;
		[SerializeField]
		private int? _prevStartEdge;
		[SerializeField]
		private int? _prevEndEdge;

		[SerializeField]
		private bool validated;
		[SerializeField]
		private string validationFailReason;
		[SerializeField]
		private double currentCost;

		[Header("Runtime")]
		public TerraformingMode mode;

		/// <summary>
		/// Bounds on the requested height, narrowed by failed validations and reset in ResetState.
		/// </summary>
		private int _minValidHeight;
		private int _maxValidHeight;

		[SerializeField]
		private int prevHeightOffset;
		[SerializeField]
		private int heightOffset;

		private int _terrainCollisionMaskIndex;

		private static readonly Direction[] edgeDirs = new Direction[] {Direction.SouthEast, Direction.NorthWest, Direction.SouthWest, Direction.NorthEast};
		private bool isPaused;

		/// <summary>
		/// For freezing mouse position while popup is around
		/// </summary>
		private Vector3 lastMousePos;
		private Biome[] regionalBiomeArray;
		private Vector3 raiseLowerStartPos;

		/// <summary>
		/// While a popup pauses input, this returns the last recorded pointer position, so the
		/// selection and the raise/lower offset stay frozen. Otherwise it records and returns the
		/// current position.
		/// </summary>
		private Vector3 GetMousePosition()
		{
			if (isPaused)
			{
				return lastMousePos;
			}

			return lastMousePos = InputManager.pointerPosition;
		}
	}
}
