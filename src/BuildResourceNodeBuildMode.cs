/*
 * Lets the local player paint resource nodes onto the map with a circular brush. UpdateInput
 * tracks the hovered tile, whether the left button is held, and a brush radius that buttons or an
 * axis change. _Update gathers the tiles inside the circle and rebuilds a dynamic preview mesh
 * from them. It tints the mesh by whether the player holds terraforming permits for every tile
 * and, when placing, creates a node on each free tile, charges the summed cost and plays a
 * throttled sound. PrepareMode must run first, since it supplies the prefab, mesh and property
 * block that _Update relies on.
 */
using UnityEngine;

namespace BelnoTor
{
    public class BuildResourceNodeBuildMode : EditMode
    {
        /// <summary>
        /// Minimum seconds of unscaled time between two build sounds; see PlayResourceAudio.
        /// </summary>
        public float buildAudioEventPlayInterval = 0.5f;

        static BuildResourceNodeBuildMode _instance;
        /// <summary>
        /// Lazily found in the scene on first access and cached; the cache is only looked up again
        /// once the cached object compares equal to null.
        /// </summary>
        public static BuildResourceNodeBuildMode instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BuildResourceNodeBuildMode>();
                }
                return _instance;
            }
        }

        public int maxBrushSize;

        [GameDataObjectProperty(typeof(InputButton))]
        public InputButton brushIncreaseSizeButton;

        [GameDataObjectProperty(typeof(InputButton))]
        public InputButton brushDecreaseSizeButton;

        [GameDataObjectProperty(typeof(InputButton))]
        public InputButton brushChangeSizeAxis;

        public Material brushMaterial;

        [System.NonSerialized]
        public ResourceNode resourceNodePrefab;

        /// <summary>
        /// Brush radius in tiles. It starts at 0, but UpdateInput clamps it to at least 1 before
        /// the first _Update, because EditMode.Update calls UpdateInput first.
        /// </summary>
        int brushRange = 0;

        /// <summary>
        /// Last valid tile under the mouse. It keeps its old value when the cursor leaves the map,
        /// so the preview stays where it was.
        /// </summary>
        int currentTile;
        bool shouldPlace;

        [SerializeField]
        Mesh brushTileMesh;

        public Color okayColor, cantPlaceColor;

        /// <summary>
        /// Cached shader property ID for _Color, used to tint the preview through the property
        /// block without changing the shared material.
        /// </summary>
        static readonly int Color = Shader.PropertyToID("_Color");

        /// <summary>
        /// Unscaled time of the last build sound, compared in PlayResourceAudio.
        /// </summary>
        float _buildAudioEventPlayedTime;
        
        MaterialPropertyBlock _propertyBlock;

        /// <summary>
        /// Sets the prefab to place and creates the preview mesh and property block if they do not
        /// exist yet. The mesh is marked dynamic because _Update rewrites it every frame.
        /// </summary>
        public void PrepareMode(ResourceNode resourceNode)
        {
            resourceNodePrefab = resourceNode;

            // Prepare preview mesh
            if (!brushTileMesh)
            {
                brushTileMesh = new Mesh();
                brushTileMesh.MarkDynamic();
            }

            // Prepare material property block
            if (_propertyBlock == null)
            {
                _propertyBlock = new MaterialPropertyBlock();
            }
        }

        protected override object GetGameAction()
        {
            return null;
        }

        protected override void UpdateInput()
        {
            if (Tile.IsValid(value : MousePos.tileIndex))
            {
                currentTile = MousePos.tileIndex;
            }

            // Placement happens on every frame the left button is held, not only on the press, so
            // dragging paints continuously.
            shouldPlace = Input.GetMouseButton(button : 0);

            //update region
            if (InputManager.GetButtonDown(buttonData : brushIncreaseSizeButton))
            {
                brushRange++;
            }
            else if (InputManager.GetButtonDown(buttonData : brushDecreaseSizeButton))
            {
                brushRange--;
            }

            // The raw axis is rounded to whole steps: a scroll of 0.4 adds nothing, and 1.2 adds
            // one. The clamp then keeps the radius between 1 and maxBrushSize, whatever the
            // buttons and axis added.
            var scroll = InputManager.GetAxisRaw(buttonData : brushChangeSizeAxis);
            brushRange += Mathf.RoundToInt(f : scroll);
            brushRange = Mathf.Clamp(value : brushRange, min : 1, max : maxBrushSize);
        }

        /// <summary>
        /// A tile accepts a node only if it is not blocked for building and holds no resource node
        /// yet.
        /// </summary>
        private bool IsTileValid(int tile)
        {
            return !World.Block.IsBlocked(tile, reason : BlockReason.CantBuild) &&
                   Utils.IsNull(obj : World.ResourceNodes.resourceNodes[tile]);
        }

        protected override void _Update()
        {
            //get coordinates
            Tile.GetCoordinates(index : currentTile, x : out int centerX, y : out int centerY);

            //get tiles
            var tiles = ListPool<int>.Get();
            var realTiles = ListPool<int>.Get();

            // Square bounding box of the brush. For example, center (10,10) with radius 2 gives
            // 8..12 on both axes and 25 candidate tiles, each bound clamped into 0..World.Size
            // before it becomes a corner index.
            var minX = centerX - brushRange;
            var minY = centerY - brushRange;
            var maxX = centerX + brushRange;
            var maxY = centerY + brushRange;

            //rect
            minX = Mathf.Clamp(value : minX, min : 0, max : World.Size);
            minY = Mathf.Clamp(value : minY, min : 0, max : World.Size);
            maxX = Mathf.Clamp(value : maxX, min : 0, max : World.Size);
            maxY = Mathf.Clamp(value : maxY, min : 0, max : World.Size);

            var start = Tile.GetIndex(x : minX, y : minY);
            var end = Tile.GetIndex(x : maxX, y : maxY);
            Tile.GetAllTilesRect(tile1 : start, tile2 : end, result : tiles);

            var mid = Tile.GetPosition(tile : currentTile);
            // Candidates are kept only when the squared distance from their center to the hovered
            // tile's position is within brushRange squared, which cuts the square down to a circle
            // without a square root.
            var rangeSquared = brushRange * brushRange;
            var validVertices = ListPool<Vector3>.Get();
            var validNormals = ListPool<Vector3>.Get();
            var validTriangles = ListPool<int>.Get();

            for (int i = 0; i < tiles.Count; i++)
            {
                var tile = tiles[index : i];
                var center = Tile.GetPositionTileCenter(tile : tile);

                TileEdge.GetTileEdges(tile : tile, northEdge : out var north, westEdge : out var west, southEdge : out var south,
                                      eastEdge : out var east);

                // Each kept tile becomes a quad built from its four edge positions in world space,
                // with upward normals.
                var northWs = TileEdge.GetWorldspace(edge : north);
                var westWs = TileEdge.GetWorldspace(edge : west);
                var southWs = TileEdge.GetWorldspace(edge : south);
                var eastWs = TileEdge.GetWorldspace(edge : east);

                if ((center - mid).sqrMagnitude <= rangeSquared)
                {
                    // verts is the index of this tile's first vertex, so the triangles
                    // north-south-east and west-south-north refer only to the four vertices just
                    // added.
                    var verts = validVertices.Count;
                    validVertices.Add(item : northWs);
                    validVertices.Add(item : westWs);
                    validVertices.Add(item : southWs);
                    validVertices.Add(item : eastWs);

                    validNormals.Add(item : Vector3.up);
                    validNormals.Add(item : Vector3.up);
                    validNormals.Add(item : Vector3.up);
                    validNormals.Add(item : Vector3.up);
                    //add first trig
                    validTriangles.Add(item : verts); //north
                    validTriangles.Add(item : verts + 2); //south
                    validTriangles.Add(item : verts + 3); //east

                    //add second trig
                    validTriangles.Add(item : verts + 1); //west
                    validTriangles.Add(item : verts + 2); //south
                    validTriangles.Add(item : verts); //north

                    realTiles.Add(item : tile);
                }
            }

            // The mesh is rebuilt from scratch every frame, and the vertex, normal, triangle and
            // candidate lists go back to the pool once it has been filled.
            brushTileMesh.Clear(keepVertexLayout : true);
            brushTileMesh.SetVertices(validVertices);
            brushTileMesh.SetNormals(validNormals);
            brushTileMesh.SetTriangles(triangles : validTriangles, submesh : 0);

            ListPool<Vector3>.Return(list : validVertices);
            ListPool<Vector3>.Return(list : validNormals);
            ListPool<int>.Return(list : validTriangles);
            ListPool<int>.Return(list : tiles);

            // A single circle tile where the permit manager refuses terraforming for the local
            // player blocks the whole stroke and turns the preview cantPlaceColor.
            var allowedBuild = true;
            foreach (var tile in realTiles)
            {
                if (!ManagerBehaviour<PermitManager>.instance.CanTerraformAt(actor : Player.localPlayer, tile : tile))
                {
                    allowedBuild = false;
                    break;
                }
            }

            // The tint goes through the property block. DrawMesh below draws only for the current
            // frame, on layer 8 and for every camera since none is given, so the preview needs
            // this call every frame.
            _propertyBlock.SetColor(nameID : Color, value : allowedBuild ? okayColor : cantPlaceColor);

            // Draw preview mesh
            Graphics.DrawMesh(mesh : brushTileMesh, matrix : Matrix4x4.identity, material : brushMaterial, layer : 8, camera : null,
                              submeshIndex : 0,
                              properties : _propertyBlock);

            // When permits are missing, a tooltip follows the mouse and the method returns before
            // any placement.
            if (!allowedBuild)
            {
                SimpleTooltip.OpenTooltip(LocalizedTextTable.instance.missingPermit,
                                          ManagerBehaviour<RectTransformMouseTrack>.instance.transform, offset : Vector3.zero, front : false);
                return;
            }
            else
            {
                SimpleTooltip.CloseTooltip();

                //build
                if (shouldPlace)
                {
                    // Only tiles passing IsTileValid are built. Each new node adds buildCost times
                    // the local player's terraforming cost modifier for the tile's region, so
                    // three nodes at cost 100 with modifier 1.5 total 450. Each node also raises a
                    // ResourceBuiltGameAction event.
                    int count = 0;
                    double cost = 0;

                    RegionManager regionManager = ManagerBehaviour<RegionManager>.instance;
                    for (int index = 0; index < realTiles.Count; index++)
                    {
                        if (IsTileValid(tile: realTiles[index : index]))
                        {
                            var tile = realTiles[index : index];
                            var resourceNode = ResourceNode.Create(prefab : resourceNodePrefab, tileIndex : tile);
                            count++;

                            // construction terraforming cost
                            Region region = regionManager.GetRegionByTile(tileIndex : tile);
                            cost += resourceNodePrefab.buildCost * Player.localPlayer.modifiers.GetTerraformingCostModifier(region : region);

                            GameActionPerformedEvent @event =
                                new GameActionPerformedEvent(action : new ResourceBuiltGameAction(resourceNode : resourceNode),
                                                             player : Player.localPlayer);
                            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(obj : @event);
                        }
                    }

                    // The summed cost is sent once per frame from the local player to the state.
                    // This runs even when nothing was built, with an amount of 0.
                    ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(sender : Player.localPlayer.Get<IMoneyAgent>(),
                                                                          receiver : State.instance.Get<IMoneyAgent>(), amount : cost,
                                                                          billCategory : ManagerBehaviour<MoneyManager>.instance
                                                                              .buildingConstructionCategory);

                    // The sound plays only if at least one node was created this frame.
                    if (count > 0) PlayResourceAudio();
                    
                }
            }
       
            ListPool<int>.Return(list : realTiles);
        }

        /// <summary>
        /// Plays the prefab's build sound unless it has none or the last one was too recent. With
        /// an interval of 0.5 and a sound at 10.0, calls up to 10.5 are skipped and a call at 10.6
        /// plays.
        /// </summary>
        private void PlayResourceAudio()
        {
            if (!resourceNodePrefab.buildAudioEvent) return;
            if (Time.unscaledTime - _buildAudioEventPlayedTime <= buildAudioEventPlayInterval) return;

            SoundManager.instance.PlayOneShot(resourceNodePrefab.buildAudioEvent, position : null,
                                              volume : GameOptions.soundEffectsValue);

            _buildAudioEventPlayedTime = Time.unscaledTime;
        }

        /// <summary>
        /// Closes any missing-permit tooltip so it does not outlive the mode.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            SimpleTooltip.CloseTooltip();
        }
    }
}
