/*
 * Lets the player build a network across an existing wormhole of one chosen type. Each input
 * update looks up the hovered tile in the wormhole manager and, on a match, fills the shared
 * `path` list with four tiles: the tile before the entrance, the entrance, the exit and the tile
 * after the exit. That same list drives validation, cost, the preview drawn on the network's
 * preview layer and, in Finish, the payment and placement on the reality layer with the chosen
 * tier and direction. Prepare must run before the mode starts so the layer modules are cached.
 * Every frame a highlight mesh marks each free tile within `highlightRange` whose wormhole path
 * would pass validation; it is rebuilt only when the hovered tile changes or it is marked dirty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class BuildModeConnectivityWormholes : BuildMode
	{
		/// <summary>
		/// Cached singleton, found in the scene on first access and reused afterwards.
		/// </summary>
		private static BuildModeConnectivityWormholes _instance;
		public static BuildModeConnectivityWormholes instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = FindObjectOfType<BuildModeConnectivityWormholes>();
				}

				return _instance;
			}
		}

		/// <summary>
		/// Colour override applied to the whole preview layer when the current path fails
		/// validation.
		/// </summary>
		public Color errorColor = Color.red;

		[Header("Network")]
		public ConnectivityNetwork network;
		public WormholeType wormholeType;
		public bool oneWay;
		public Material highlightMaterial;

		[Header("Highlight")]
		public int highlightRange = 40;

		[Header("Debug")]
		public int tier;

		/// <summary>
		/// Holds either nothing or exactly four tile indices; UpdateInput rebuilds it each update
		/// and every other override reads it, so a count other than four means there is nothing to
		/// build.
		/// </summary>
		private List<int> path = new List<int>();
		public Mesh				highlightMesh;

		/// <summary>
		/// Layer modules cached by Prepare; a null tier module makes preview, cost and Finish skip
		/// tier handling, while tunnelBridgeReality is used unchecked by validation.
		/// </summary>
		private TierModule						tierComponentReality;
		private TierModule						tierComponentPreview;
		private TunnelBridgeModule			tunnelBridgeReality;

		#region preparation
		public void Prepare(ConnectivityNetwork network, WormholeType type, int tier, bool oneWay)
		{
			// Missing network or layers leave the mode unchanged, including any network and
			// components from an earlier call.
			if (network == null || network.previewLayer == null || network.realityLayer == null)
			{
				return;
			}

			// Any running edit mode is stopped before this build mode takes over.
			if (EditMode.IsAnyEditModeCurrentlyActive(null))
			{
				EditMode.StopEditModes(null);
			}

			this.network = network;
			this.wormholeType = type;
			this.tier = tier;
			this.oneWay = oneWay;

			// Must come after the fields are assigned, because GetNetworkComponents reads the
			// `network` field rather than the parameter.
			GetNetworkComponents(out tierComponentReality, out tierComponentPreview, out tunnelBridgeReality);
		}

		public void PrepareAndStartMode(ConnectivityNetwork network, WormholeType type, int tier, bool oneWay)
		{
			Prepare(network, type, tier, oneWay);

			StartMode();
		}
		#endregion

		#region unity_functions
		protected override void Awake()
		{
			base.Awake();
			
			// Reserve room for the full highlight window, at 4 vertices and 6 indices per tile
			// quad: with range 40 that is 26244 vertices and 39366 indices.
			int max = (2 * highlightRange + 1) * (2 * highlightRange + 1);
			_highlightVertexData = new List<Vector3>( max * 4);
			_highlightIndexData = new List<int>( max * 6);
			highlightMesh = new Mesh();
			// The mesh is rewritten whenever the hovered tile changes, so it is flagged as dynamic
			// for Unity.
			highlightMesh.MarkDynamic();
		}
		public override void OnEnable()
		{
			base.OnEnable();
			// Forces a highlight rebuild on re-enable, since tiles may have been built while the
			// mode was off.
			_highlightDirty = true;
		}
		public override void OnDisable()
		{
			base.OnDisable();
			// Undo everything the mode shows: the error colour, the tooltip and the preview tiles.
			network.previewLayer.viz.ResetColorOverride();
			SimpleTooltip.CloseTooltip();
			ClearPreviews();
		}
		#endregion

		#region BuildMode_overrides
		protected override string billDescription
		{
			get
			{
				return string.Format("Built {0} network tiles", network.networkName);
			}
		}

		protected override void UpdatePreview(bool valid)
		{
			// A path the tutorial forbids is shown as invalid; the colour override is set or reset
			// on every preview update.
			if (ManagerBehaviour<TutorialManager>.instance && !ManagerBehaviour<TutorialManager>.instance.CanPlacePath(path))
			{
				valid = false;
			}

			if (valid)
			{
				network.previewLayer.viz.ResetColorOverride();
			}
			else
			{
				network.previewLayer.viz.SetColorOverride(errorColor);
			}

			// The preview layer is emptied on every update and only redrawn for a complete
			// four-tile path, so an empty path leaves no preview.
			ClearPreviews();

			if (path.Count == 4)
			{
				PlacePathAndSetTraversability(network.previewLayer);

				if (tierComponentPreview != null)
				{
					// The tier is stored as a byte on the path tiles.
					tierComponentPreview.SetTierPath(path, (byte)tier, Player.localPlayer);
				}
			}
		}

		protected override bool Validate(out string str)
		{
			return ValidatePath(path, out str);
		}

		/// <summary>
		/// Checks run in order and the first failure wins: path length, regional requirements,
		/// neighbouring wormholes, then placement on the reality layer. An incomplete path fails
		/// with an empty message.
		/// </summary>
		private bool ValidatePath(List<int> path, out string err)
		{
			err = string.Empty;

			if (path.Count != 4)
				return false;

			if (!BuildModeConnectivityNetwork.instance.CheckConnectivityNetworkRegionalRequirements(network, path, out err))
				return false;

			var entrance = path[1];
			var exit = path[2];

			if (IsBlockedByOtherWormhole(entrance, exit))
				return false;

			//check if there is not already a wormhole on this path
			if (!(tunnelBridgeReality.TryGetBridgeOrTunnelExit(entrance, out int existing) && exit == existing))
			{
				// Placement is checked only when the reality layer does not already link this
				// entrance to this same exit; a path over an existing link skips this check.
				if (!network.realityLayer.ValidatePathPlacement(path, out err))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Message-less overload used by the highlight scan, which only needs the yes/no answer.
		/// </summary>
		private bool ValidatePath(List<int> path)
		{
			return ValidatePath(path, out var err);
		}

		protected override double GetBuildCost()
		{
			// An incomplete path costs nothing.
			if (path == null || path.Count != 4)
				return 0;

			double cost = network.realityLayer.GetPathCost(path);

			if (tierComponentReality != null)
			{
				// Example: a path cost of 100, a tier multiplier of 1.5 and a tech multiplier of
				// 0.8 give 100 × 1.5 × 0.8 = 120.
				cost *= tierComponentReality.GetCostMultiplier(tier) * Player.localPlayer.techTreeLogistics.GetWormholeCostMultiplier();
			}

			return cost;
		}

		protected override void Finish()
		{
			// The player pays the state before anything is placed; the cost comes from the current
			// path, and the money effect is positioned at the tile after the exit.
			ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.Get<IMoneyAgent>(), State.instance.Get<IMoneyAgent>(), GetBuildCost(), ManagerBehaviour<MoneyManager>.instance.infrastructureConstructionCategory, World.Pos(path[path.Count - 1]), 0);

			PlacePathAndSetTraversability(network.realityLayer);

			if (tierComponentReality != null)
			{
				tierComponentReality.SetTierPath(path, (byte)tier, Player.localPlayer);
			}

			if (ManagerBehaviour<AudioManager>.instance)
			{
				ManagerBehaviour<AudioManager>.instance.PlayWormholeClip(wormholeType, network);
			}

			GameActionPerformedEvent evt = new GameActionPerformedEvent(new PathPlacedGameAction(path), Player.localPlayer);
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(evt);

			// Newly placed tiles now occupy the map, so the highlight must be rebuilt to drop
			// them.
			_highlightDirty = true;
		}

		protected override void UpdateInput()
		{
			// The path is rebuilt from scratch on every input update; if the hovered tile has no
			// wormhole of this type it stays empty, which makes Validate fail and the preview
			// blank.
			int tile = MousePos.tileIndex;

			path.Clear();

			int exit;
			if (IsSuitableLocationForWormhole(tile, out exit))
			{
				GetWormholePath(path, tile, exit);
			}
		}

		protected override object GetGameAction()
		{
			if (path == null || path.Count != 4)
				return null;

			return new PathPlacedGameAction(path);
		}

		#endregion

		private void GetNetworkComponents(out TierModule tierComponentReality, out TierModule tierComponentPreview, out TunnelBridgeModule tunnelBridgeReality)
		{
			tierComponentReality = network.realityLayer.GetComponent<TierModule>();
			tierComponentPreview = network.previewLayer.GetComponent<TierModule>();
			tunnelBridgeReality = network.realityLayer.GetComponent<TunnelBridgeModule>();
		}

		private void ClearPreviews()
		{
			if(network == null || network.previewLayer == null)
				return;

			network.previewLayer.RemoveAllTiles();
		}

		/// <summary>
		/// Takes the axis from entrance to exit and checks the tiles one step either side of both
		/// ends for an existing bridge or tunnel entrance. Example: entrance at x=10 and exit at
		/// x=20 on one row checks x = 9, 11, 19 and 21.
		/// </summary>
		private bool IsBlockedByOtherWormhole(int entrance, int exit)
		{
			byte dir1 = Tile.GetDirectionNonAdjacent(entrance, exit);
			byte dir2 = Tile.InvertDirection(dir1);

			return tunnelBridgeReality.HasBridgeOrTunnelEntrance(Tile.Move(entrance, dir1)) ||
				tunnelBridgeReality.HasBridgeOrTunnelEntrance(Tile.Move(entrance, dir2)) ||
				tunnelBridgeReality.HasBridgeOrTunnelEntrance(Tile.Move(exit, dir1)) ||
				tunnelBridgeReality.HasBridgeOrTunnelEntrance(Tile.Move(exit, dir2));
		}
		
		/// <summary>
		/// True only when a wormhole manager exists and reports a wormhole at this tile of the same
		/// type as the mode; the exit is -1 when there is no manager, otherwise whatever the
		/// manager wrote.
		/// </summary>
		private bool IsSuitableLocationForWormhole(int tile, out int wormholeExit)
		{
			wormholeExit = -1;

			if(!WormholeManager.instance)
				return false;

			WormholeType wormholeType;
			if (WormholeManager.instance.TryGetWormholeAtLocation(tile, out wormholeType, out wormholeExit))
			{
				if (wormholeType == this.wormholeType)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Appends rather than replaces, so callers clear the list first. Offsets from Tile.dir8
		/// are added straight to tile indices; with the example above the path is 9, 10, 20, 21.
		/// </summary>
		private void GetWormholePath(List<int> path, int tile, int wormholeExit)
		{
			byte dir = Tile.GetDirectionNonAdjacent(tile, wormholeExit);

			path.Add(tile + Tile.dir8[ Tile.InvertDirection(dir)]);
			path.Add(tile);
			path.Add(wormholeExit);
			path.Add(wormholeExit + Tile.dir8[dir]);
		}

		#region Hightlight
		public override void Update()
		{
			base.Update();

			RenderTileHighlight();
		}

		/// <summary>
		/// Last hovered tile coordinates, compared each frame to detect a move.
		/// </summary>
		private int _oldX;
		private int _oldY;
		private bool _highlightDirty;
		private List<Vector3> _highlightVertexData;
		private List<int> _highlightIndexData;

		/// <summary>
		/// Rebuilds only on a tile change or a dirty flag, but submits the mesh for drawing every
		/// frame.
		/// </summary>
		private void RenderTileHighlight()
		{

			int x = MousePos.tileX;
			int y = MousePos.tileY;

			if(x != _oldX || y != _oldY)
			{
				_oldX = x;
				_oldY = y;

				_highlightDirty = true;
			}

			if(_highlightDirty)
			{
				UpdateHighlight(x, y);
				_highlightDirty = false;
			}

			// Drawn at the world origin on layer 8, because the vertices are already in world
			// coordinates.
			Graphics.DrawMesh(highlightMesh, Vector3.zero, Quaternion.identity, highlightMaterial, 8);
		}

		private void UpdateHighlight(int centerX, int centerY)
		{
			// A pooled local list shadows the `path` field, so scanning candidates never disturbs
			// the hovered path used for building.
			List<int> path = ListPool<int>.Get();
			_highlightVertexData.Clear();
			_highlightIndexData.Clear();
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;

			for(int y = -1 * highlightRange; y <= highlightRange; y++)
			{
				for(int x = -1 * highlightRange; x <= highlightRange; x++)
				{
					int _x = centerX + x;
					int _y = centerY + y;

					if(Tile.IsValid(_x, _y))
					{
						int tile = Tile.GetIndex(_x, _y);

						// Tiles already holding a preview or built network piece are not
						// highlighted.
						if(network.previewLayer.At(tile) ||
							network.realityLayer.At(tile))
						{
							continue;
						}

						int exit;

						if(IsSuitableLocationForWormhole(tile, out exit))
						{
							path.Clear();
							GetWormholePath(path, tile, exit);

							// Full validation runs for every candidate wormhole tile in the
							// window, up to 6561 calls per rebuild.
							if(ValidatePath(path))
							{
								// Heights at the quad's four corners, taken from tiles (x,y),
								// (x,y+1), (x+1,y+1) and (x+1,y), raised slightly above the
								// terrain.
								float height0 = 0.01f + World.Height.GetHeightFloatTile(Tile.GetIndex(_x, _y));
								float height1 = 0.01f + World.Height.GetHeightFloatTile(Tile.GetIndex(_x, _y + 1));
								float height2 = 0.01f + World.Height.GetHeightFloatTile(Tile.GetIndex(_x + 1, _y + 1));
								float height3 = 0.01f + World.Height.GetHeightFloatTile(Tile.GetIndex(_x + 1, _y));

								float minHeight = Mathf.Min(height0, height1);
								minHeight = Mathf.Min(minHeight, height2);
								minHeight = Mathf.Min(minHeight, height3);

								float maxHeight = Mathf.Max(height0, height1);
								maxHeight = Mathf.Max(maxHeight, height2);
								maxHeight = Mathf.Max(maxHeight, height3);

								// For pits the quad is flattened at the highest corner instead of
								// following the terrain.
								if (wormholeType == WormholeType.PIT)
								{
									float pitHeight = maxHeight;
									height3 = pitHeight;
									height2 = pitHeight;
									height1 = pitHeight;
									height0 = pitHeight;
								}

								int idx = _highlightVertexData.Count;

								// The quad spans half a tile either side of the tile coordinate;
								// tile y maps to world z.
								float x0 = _x - 0.5f;
								float x1 = _x + 0.5f;
								float y0 = _y - 0.5f;
								float y1 = _y + 0.5f;

								_highlightVertexData.Add(new Vector3(x0, height0, y0));
								_highlightVertexData.Add(new Vector3(x0, height1, y1));
								_highlightVertexData.Add(new Vector3(x1, height2, y1));
								_highlightVertexData.Add(new Vector3(x1, height3, y0));
								// Two triangles, 0-1-2 and 2-3-0, cover the quad.
								_highlightIndexData.Add(idx + 0);
								_highlightIndexData.Add(idx + 1);
								_highlightIndexData.Add(idx + 2);
								_highlightIndexData.Add(idx + 2);
								_highlightIndexData.Add(idx + 3);
								_highlightIndexData.Add(idx + 0);

								// min and max start at the zero vector, so the bounds always
								// include the world origin.
								min.x = Mathf.Min(min.x, x0);
								min.y = Mathf.Min(min.y, minHeight);
								min.z = Mathf.Min(min.z, y0);
								max.x = Mathf.Max(max.x, x1);
								max.y = Mathf.Max(max.y, maxHeight);
								max.z = Mathf.Max(max.z, y1);
							}
						}
					}
				}
			}

			ListPool<int>.Return(path);
			// Clearing while keeping the vertex layout lets the reused lists be uploaded again
			// without reallocating the layout.
			highlightMesh.Clear(true);
			highlightMesh.SetVertices(_highlightVertexData);
			highlightMesh.SetTriangles(_highlightIndexData, 0);
			highlightMesh.bounds = new Bounds((min + max)/2f, max-min);
		}

		/// <summary>
		/// Shared by preview and Finish: places the current path at the mode's tier for the local
		/// player, then sets one-way or two-way traffic on that layer.
		/// </summary>
		private void PlacePathAndSetTraversability(ConnectivityNetworkLayer layer)
		{
			ConnectivityUtils.PlacePath(layer, path, tier, false, Player.localPlayer, null);

			if(oneWay)
				layer.MakePathOneWay(path, Player.localPlayer);
			else
				layer.MakePathTwoWay(path, Player.localPlayer);
		}
		#endregion
	}
}
