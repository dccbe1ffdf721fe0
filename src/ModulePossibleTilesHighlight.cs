/*
 * While a module is being placed, this draws a flat highlight over every tile the module could
 * cover around its hub. Only an instance initialised through InitializeAsPreview stays enabled. In
 * Start, it takes the hub from BuildBuildingMode's context and tests every tile within the hub
 * module's radius in all four directions using the current prefab's validator. It collects the
 * affected tiles of each valid placement into a set, bakes their faces into one mesh, and Update
 * draws that mesh on layer 8 every frame. Start disables the component when there is no hub or the
 * hub has no ModuleOwner.
 */
using UnityEngine;

namespace BelnoTor
{
    public class ModulePossibleTilesHighlight : BuildingBehaviour
    {
        private const string MATERIAL_PATH = "Materials/possibletile_highlight";
        
        public override bool removeOnPreview => false;

        public float verticalOffset = 0.02f;

        /// <summary>
        /// Start reads this flag, so InitializeAsPreview has to run before Start; otherwise the
        /// component switches itself off.
        /// </summary>
        bool _preview = false;
        Mesh _mesh;
        
        /// <summary>
        /// This is static and reloaded in every Awake, so all instances share whichever material
        /// was loaded last.
        /// </summary>
        static Material _material;

        public override void InitializeAsPreview(GameObject prefab, Material replaceMaterial = null)
        {
            _preview = true;
        }

        void Start()
        {
            if(!_preview)
            {
                enabled = false;
                return;
            }

            var context = BuildBuildingMode.instance.context;
            Building hub = context.hub;
            if(!hub)
            {
                enabled = false;
                return;
            }

            ModuleOwner module = hub.GetComponent<ModuleOwner>();
            if(!module)
            {
                enabled = false;
                return;
            }

            var possibleTiles = HashSetPool<int>.Get();
            
            var building = BuildBuildingMode.instance.currentPrefab;
            var validator = building.validator;
            var topology = building.topology;

            Tile.GetCoordinates(Tile.GetIndex(hub.transform.position), out int originX, out int originY);
            int[] tiles = TerrainHelper.GetTilesInRadius(originX, originY, module.radius);

            var affectedTiles = ListPool<int>.Get();
            
            foreach(int tile in tiles)
            {
                for(int d = 0; d < 4; ++d)
                {
                    var direction = Tile.directions[d];
                    affectedTiles.Clear();
                    // The list is cleared before each call because GetAffectedTiles fills it for
                    // just this one candidate tile and direction.
                    topology.GetAffectedTiles(tile, direction, affectedTiles);
                    
                    if(!validator.ValidatePlacement(building, Player.localPlayer, context, tile, direction, affectedTiles))
                        continue;

                    foreach (var affectedTile in affectedTiles)
                    {
                        // The set removes duplicates when several valid placements cover the same
                        // tile, so each tile's faces are generated only once.
                        possibleTiles.Add(affectedTile);
                    }
                }
            }

            ListPool<int>.Return(affectedTiles);

            ProceduralMeshGenerator generator = new ProceduralMeshGenerator();
            foreach(var tile in possibleTiles)
            {
                Tile.GetCoordinates(tile, out int tileX, out int tileY);
                if(!Tile.IsValid(tileX, tileY))
                    continue;

                TerrainHelper.GenerateTileFaces(tileX, tileY, verticalOffset, generator);
            }

            HashSetPool<int>.Return(possibleTiles);
            
            _mesh = generator.CreateMesh();
        }

        void Awake()
        {
            _material = Resources.Load<Material>(MATERIAL_PATH);
        }

        void Update()
        {
            // The mesh is lifted 0.01 on top of verticalOffset, which was already applied to its
            // faces.
            Graphics.DrawMesh(_mesh, new Vector3(0, 0.01f, 0), Quaternion.identity, _material, 8);
        }
	}
}
