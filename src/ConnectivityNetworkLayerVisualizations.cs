/*
 * Keeps one visualization GameObject per tile for a network layer and builds it from a bit-packed
 * state. Awake creates the empty prefab tables and the per-tile array, and modules register main
 * and additional prefabs into them. InitVisualizations then replaces every prefab with an inactive
 * copy whose materials are tinted clones, and precomputes height planes per state pair.
 * DrawVisualization turns a tile's connectivity into a state through concat layers and modules,
 * then either reuses a pooled object for that state or assembles main and additional children, and
 * places it on the tile. CleanVisualization deactivates the object and returns it to the pool
 * keyed by that state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor {
    public class ConnectivityNetworkLayerVisualizations : MonoBehaviour {
        /// <summary>
        /// Indexed by tile and sized to World.SizeIndex in Awake; null means nothing is drawn on
        /// that tile.
        /// </summary>
        protected GameObject[] visualizations;
        /// <summary>
        /// Holds the clones made in InitVisualizations, so recoloring one changes every drawn tile
        /// that shares it.
        /// </summary>
        protected List<Material> visualizationMaterials;
        protected List<ConnectivityNetworkLayerModule> modules;
        /// <summary>
        /// Maps each material found on the source prefabs to its clone; OnDestroy destroys the
        /// clones.
        /// </summary>
        protected Dictionary<Material, Material> _materialMap;
        /// <summary>
        /// Holds deactivated tile objects, keyed by the hash code of the state they were built for.
        /// </summary>
        private Dictionary<int, Stack<GameObject>> _visPool = new Dictionary<int,Stack<GameObject>>();
        /// <summary>
        /// Records the state each tile was last drawn with, which CleanVisualization reads to pick
        /// the pool.
        /// </summary>
        private Dictionary<int, ConnectivityVisualizationState> _visStateMapping = new Dictionary<int, ConnectivityVisualizationState>();

        protected Dictionary<ulong, GameObject> visualizationPrefabs;
        protected Dictionary<ulong, GameObject> additionalVisualizationPrefabs;
        protected Dictionary<ConnectivityVisualizationState, ConnectivityVisualizationSpecialHeightPlane> visualizationPrefabSpecialHeightPlanes;
        public float yOffet;
        public Color visualizationColor = Color.white;
        public ThemedMaterial materialTemplate;
        public StandardShaderUtils.BlendMode visualizationBlendMode;
        /// <summary>
        /// Layers whose connectivity and main-draw flag are merged into this layer's state in
        /// GetVisualizationState.
        /// </summary>
        public ConnectivityNetworkLayer[] visualizationConnectivityConcatLayers;
        /// <summary>
        /// Layers that hide this layer's drawing on a tile when they can draw there themselves; see
        /// IsTileVisualizationSuppressed.
        /// </summary>
        [FormerlySerializedAs("visualizationSupressors")]
        public ConnectivityNetworkLayer[] visualizationSuppressors;
        
        /// <summary>
        /// A child's name is this prefix plus its state number, and GetMainVisualization and
        /// GetAdditionalVisualization search by that name.
        /// </summary>
        private string _mainVisualizationNamePrefix = "main_";
        private string _additionalVisualizationNamePrefix = "additional_";

        private ConnectivityNetworkLayer layer;

        [Header("Debug configuration")]
        [FormerlySerializedAs("supressVisualizationErrors")]
        public bool suppressVisualizationErrors;
        
        /// <summary>
        /// Pooled inactive objects stay parented to this GameObject, so only the per-tile objects
        /// and the material clones are destroyed explicitly.
        /// </summary>
        public void OnDestroy() {
            foreach (GameObject g in visualizations) {
                Destroy(g);
            }

            foreach (var pair in _materialMap) {
                Destroy(pair.Value);
            }
        }

        /// <summary>
        /// Overwrites the color of every cloned material, replacing the tint that
        /// InitVisualizations multiplied in.
        /// </summary>
        public void SetColorOverride(Color color) {
            for (int i = 0; i < visualizationMaterials.Count; i++) {
                visualizationMaterials[i].color = color;
            }
        }

        public void ResetColorOverride() {
            SetColorOverride(visualizationColor);
        }

        /// <summary>
        /// Merges connectivity from the concat layers, then runs this layer's modules in order,
        /// each receiving the previous module's result; additional bits and drawMain accumulate
        /// through the refs.
        /// </summary>
        public ulong GetVisualizationState(int tile, byte connectivity, ref ulong additional, ref bool drawMain) {
            for (int i = 0; i < visualizationConnectivityConcatLayers.Length; i++) {
                // Both values are OR-ed, so any concat layer present on the tile turns main
                // drawing on and adds its directions.
                drawMain |= visualizationConnectivityConcatLayers[i].At(tile, true);
                connectivity |= visualizationConnectivityConcatLayers[i].GetConnectivity(tile);
            }

            ulong mapped = connectivity;
            // The assignment keeps only the last concat layer's result; with no concat layers,
            // mapped stays the merged connectivity.
            for (int i = 0; i < visualizationConnectivityConcatLayers.Length; i++) {
                mapped = visualizationConnectivityConcatLayers[i].viz.GetLayerVisualizationState(tile, connectivity, ref additional);
            }

            for (int i = 0; i < modules.Count; i++) {
                mapped = modules[i].ApplyVisualizationState(mapped, tile, ref additional);
            }

            return mapped;
        }

        /// <summary>
        /// Each module's result is OR-ed in and the next module sees the accumulated value, so a
        /// module can add bits but cannot clear them.
        /// </summary>
        public ulong GetLayerVisualizationState(int tile, byte connectivity, ref ulong additional) {
            ulong mapped = connectivity;
            for (int i = 0; i < modules.Count; i++) {
                mapped |= modules[i].ApplyVisualizationState(mapped, tile, ref additional);
            }

            return mapped;
        }

        public GameObject GetVisualization(int tileIndex) {
            return visualizations[tileIndex];
        }

        /// <summary>
        /// Returns null when the tile has no object or the object has no child with the matching
        /// name.
        /// </summary>
        public GameObject GetMainVisualization(int tileIndex, ConnectivityVisualizationState state) {
            var viz = GetVisualization(tileIndex);
            if (viz) {
                var mainViz = viz.transform.Find(_mainVisualizationNamePrefix + state.mainState);
                if (mainViz) {
                    return mainViz.gameObject;
                }
            }
            return null;
        }

        public GameObject GetAdditionalVisualization(int tileIndex, ConnectivityVisualizationState state) {
            var viz = GetVisualization(tileIndex);
            if (viz) {
                var mainViz = viz.transform.Find(_additionalVisualizationNamePrefix + state.additionalState);
                if (mainViz) {
                    return mainViz.gameObject;
                }
            }
            return null;
        }

        public bool HasVisualization(ulong state) {
            return visualizationPrefabs.ContainsKey(state);
        }

        public bool HasAdditionalVisualization(ulong state) {
            return additionalVisualizationPrefabs.ContainsKey(state);
        }

        public IEnumerable<ulong> GetMainVisualizationStates() {
            return visualizationPrefabs.Keys;
        }

        /// <summary>
        /// Dictionary.Add throws on a second prefab for the same state, while the additional
        /// variant below silently keeps the first one.
        /// </summary>
        public void RegisterVisualizationPrefab(ulong state, GameObject prefab) {
            visualizationPrefabs.Add(state, prefab);
        }

        public void RegisterAdditionalVisualizationPrefab(ulong state, GameObject prefab) {
            if (!additionalVisualizationPrefabs.ContainsKey(state)) {
                additionalVisualizationPrefabs.Add(state, prefab);
            }
        }

        public GameObject GetVisualizationPrefab(ulong state) {
            GameObject ret = null;
            visualizationPrefabs.TryGetValue(state, out ret);
            return ret;
        }
        
        public GameObject GetAdditionalVisualizationPrefab(ulong state) {
            GameObject ret = null;
            additionalVisualizationPrefabs.TryGetValue(state, out ret);
            return ret;
        }

        /// <summary>
        /// This is a linear search by reference, and after InitVisualizations the stored values are
        /// the inactive copies, so only those copies match. It throws KeyNotFoundException when
        /// nothing matches.
        /// </summary>
        public ulong GetVisualizationStateFromPrefab(GameObject prefab) {
            foreach (var pair in visualizationPrefabs) {
                if (pair.Value == prefab) {
                    return pair.Key;
                }
            }

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Keeps each state key and collects every shared material so that each one is cloned only
        /// once.
        /// </summary>
        private Dictionary<ulong, GameObject> ProcessPrefabs(Dictionary<ulong, GameObject> prefabs, Transform folder,
            HashSet<Material> materials) {
            var processedDict = new Dictionary<ulong, GameObject>();

            foreach (var pair in prefabs) {
                var originalState = pair.Key;
                var newVisualization = Instantiate(pair.Value, folder);
                var renderers = newVisualization.GetComponentsInChildren<Renderer>();
                foreach (var rend in renderers) {
                    materials.UnionWith(rend.sharedMaterials);
                }

                processedDict.Add(originalState, newVisualization);
            }

            return processedDict;
        }

        /// <summary>
        /// Every material was gathered by ProcessPrefabs from these same renderers, so each lookup
        /// finds an entry.
        /// </summary>
        private void ApplyNewMaterials(Dictionary<ulong, GameObject> prefabs, Dictionary<Material, Material> materialMap) {
            foreach (var pair in prefabs) {
                foreach (var rend in pair.Value.GetComponentsInChildren<Renderer>()) {
                    var newMats = new Material[rend.sharedMaterials.Length];
                    for (int i = 0; i < rend.sharedMaterials.Length; i++) {
                        newMats[i] = materialMap[rend.sharedMaterials[i]];
                    }

                    rend.sharedMaterials = newMats;
                }
            }
        }

        /// <summary>
        /// Replaces both prefab tables with copies and builds clones and height-plane entries from
        /// what is registered at this moment; a prefab registered afterwards is stored as is,
        /// without cloned materials or a height-plane entry.
        /// </summary>
        public void InitVisualizations(List<ConnectivityNetworkLayerModule> modules) {
            this.modules = new List<ConnectivityNetworkLayerModule>(modules);

            _materialMap = new Dictionary<Material, Material>();
            var unprocessedMaterials = new HashSet<Material>();

            visualizationPrefabSpecialHeightPlanes = new Dictionary<ConnectivityVisualizationState, ConnectivityVisualizationSpecialHeightPlane>();
            visualizationMaterials = new List<Material>();

            var folder = new GameObject("Prefabs");
            var folderTransform = folder.transform;
            folderTransform.transform.parent = transform;
            // The inactive parent keeps the copies out of the rendered scene while they serve as
            // prefabs.
            folderTransform.gameObject.SetActive(false);

            // Create new versions of visualizations that we could modify (alpha)
            visualizationPrefabs = ProcessPrefabs(visualizationPrefabs, folderTransform, unprocessedMaterials);
            additionalVisualizationPrefabs = ProcessPrefabs(additionalVisualizationPrefabs, folderTransform, unprocessedMaterials);
            

            // Now spawn all materials and alter the rendering mode if necessary
            foreach (var mat in unprocessedMaterials) {
                // With a template set, the clone starts from the template and takes only the
                // source's main texture; otherwise it copies the source material.
                var newMat = new Material(materialTemplate.value ? (Material) materialTemplate : mat) {
                    mainTexture = mat.mainTexture
                };

                newMat.color *= visualizationColor;
                StandardShaderUtils.ChangeRenderMode(newMat, visualizationBlendMode);

                visualizationMaterials.Add(newMat);

                // Shaders other than Standard keep the source's render queue after the blend-mode
                // change.
                if (newMat.shader.name != "Standard") {
                    newMat.renderQueue = mat.renderQueue;
                }

                if (!_materialMap.ContainsKey(mat)) {
                    _materialMap.Add(mat, newMat);
                }
            }

            // Now walk through all visualization prefabs and its children and replace the old materials with the new, alpha blended ones
            ApplyNewMaterials(visualizationPrefabs, _materialMap);
            ApplyNewMaterials(additionalVisualizationPrefabs, _materialMap);

            // Initialize special height plane dictionary.
            foreach (var pair in visualizationPrefabs) {
                // Each main and additional pair gets the key (main, additional, true), using the
                // main copy's height plane and falling back to the additional copy's.
                foreach (var pair2 in additionalVisualizationPrefabs) {
                    var heightPlane = pair.Value.GetComponent<ConnectivityVisualizationSpecialHeightPlane>();
                    if (!heightPlane) {
                        heightPlane = pair2.Value.GetComponent<ConnectivityVisualizationSpecialHeightPlane>();
                    }

                    visualizationPrefabSpecialHeightPlanes.Add(new ConnectivityVisualizationState(pair.Key, pair2.Key, true), heightPlane);
                }
            }

            // Adds additional-only keys (0, additional, false), then main-only keys (main, 0,
            // true), and the indexer overwrites any key already added. Example: mains {1, 2} and
            // additional {4} give (1,4,true), (2,4,true), (0,4,false), (1,0,true) and (2,0,true).
            foreach (var pair in additionalVisualizationPrefabs) {
                var heightPlane = pair.Value.GetComponent<ConnectivityVisualizationSpecialHeightPlane>();
                var state = new ConnectivityVisualizationState(0, pair.Key, false);
                visualizationPrefabSpecialHeightPlanes[state] = heightPlane;
            }
            
            foreach (var pair in visualizationPrefabs) {
                var heightPlane = pair.Value.GetComponent<ConnectivityVisualizationSpecialHeightPlane>();
                var state = new ConnectivityVisualizationState(pair.Key, 0, true);
                visualizationPrefabSpecialHeightPlanes[state] = heightPlane;
            }
        }

        /// <summary>
        /// Returns the original when it has no clone, such as a material that no registered prefab
        /// uses.
        /// </summary>
        public Material GetProcessedMaterial(Material original) {
            Material ret;
            if (!_materialMap.TryGetValue(original, out ret)) {
                return original;
            }

            return ret;
        }

        public Dictionary<Material, Material>.ValueCollection GetProcessedMaterials() {
            return _materialMap.Values;
        }

        /// <summary>
        /// A suppressor hides the tile only when At(tile, false) holds for it and its own
        /// CanDrawVisualization passes, using its own connectivity and At(tile, true) as drawMain.
        /// </summary>
        public bool IsTileVisualizationSuppressed(int tile) {
            if (visualizationSuppressors == null || visualizationSuppressors.Length == 0) {
                return false;
            }

            for (int i = 0; i < visualizationSuppressors.Length; i++) {
                var layer = visualizationSuppressors[i];
                var connectivity = layer.GetConnectivity(tile);
                bool draw = layer.At(tile, true);

                if (layer.At(tile, false) && layer.viz.CanDrawVisualization(tile, connectivity, draw)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An invalid tile is only logged. The object is pushed to the pool of the state recorded
        /// at draw time, so a later draw of that state reuses it without rebuilding.
        /// </summary>
        public void CleanVisualization(int tile) {
            if (!Tile.IsValid(tile)) {
                Debug.Log("Invalid tile: " + tile);
            }
            
            var viz = visualizations[tile];
            if (viz != null) {
                viz.SetActive(false);
                _visPool.GetSafe(_visStateMapping[tile].GetHashCode(), null).Push(viz);
                visualizations[tile] = null;
            }
        }

        /// <summary>
        /// Returns null when the state has no prefab. Instantiating with worldPositionStays and
        /// then zeroing the local position and rotation puts the copy at the parent's origin.
        /// </summary>
        private GameObject SpawnVisualization(ulong state, Dictionary<ulong, GameObject> prefabs, bool ignorePool, Transform parent) {
            GameObject spawned = null;
            if (prefabs.TryGetValue(state, out var prefab)) {
                spawned = Instantiate(prefab, parent, true);
                spawned.transform.localPosition = Vector3.zero;
                spawned.transform.localRotation = Quaternion.identity;
                spawned.transform.localScale = prefab.transform.localScale;
                spawned.SetActive(true);
            }

            return spawned;
        }


        /// <summary>
        /// Computes the state the same way DrawVisualization does and checks that each part to be
        /// drawn has a prefab. Example: drawMain false with additional 0 passes, and drawMain true
        /// with an unregistered main state fails.
        /// </summary>
        public bool CanDrawVisualization(int tile, byte connectivity, bool drawMain) {
            ulong additional = 0;
            var state = GetVisualizationState(tile, connectivity, ref additional, ref drawMain);

            var vizState = new ConnectivityVisualizationState(state, additional, drawMain);
            bool drawMainCheck = !vizState.drawMain || visualizationPrefabs.ContainsKey(vizState.mainState);
            bool drawAdditionalCheck = vizState.additionalState == 0 || additionalVisualizationPrefabs.ContainsKey(vizState.additionalState);
            return drawMainCheck && drawAdditionalCheck;
        }
        
        /// <summary>
        /// Writes the new object into the tile's slot without releasing one already there, so
        /// callers clean the tile first.
        /// </summary>
        public ConnectivityVisualizationState DrawVisualization(int tile, byte connectivity, bool drawMain) {
            ulong additional = 0;
            var state = GetVisualizationState(tile, connectivity, ref additional, ref drawMain);

            var vizState = new ConnectivityVisualizationState(state, additional, drawMain);
            _visStateMapping.SetSafe(tile, vizState);

            GameObject newViz = null;
            try {
                
                // An object in a state's pool was built for that state, so a popped one only needs
                // activating and renaming.
                var pool = _visPool.GetSafe(vizState.GetHashCode(), null);
                if (pool.Count > 0) {
                    newViz = pool.Pop();
                    newViz.SetActive(true);
                    newViz.name = tile.ToString();
                } else {
                    // Spawn new visualization and name it after tile name
                    newViz = new GameObject(tile.ToString());

                    newViz.transform.rotation = Quaternion.identity;
                    
                    if (vizState.drawMain) {
                        var spawnedMain = SpawnVisualization(vizState.mainState, visualizationPrefabs, false, newViz.transform);
                        if (spawnedMain) {
                            // The name uses the prefix-plus-state rule that GetMainVisualization
                            // searches by.
                            spawnedMain.name = _mainVisualizationNamePrefix + state;
                        }
                    }

                    if (vizState.additionalState != 0) {
                        var additionalMain = SpawnVisualization(vizState.additionalState, additionalVisualizationPrefabs, false, newViz.transform);
                        if (additionalMain) {
                            additionalMain.name = _additionalVisualizationNamePrefix + additional;
                        }
                    }
                }

                // Pooled and new objects are both parented here and moved to the tile's world
                // position, raised by yOffet.
                newViz.transform.parent = transform;

                // Set tile position
                newViz.transform.position = World.Pos(tile) + Vector3.up * yOffet;

                // Inform all subobjects that they've been spawned and reset their local positions
                for (int i = 0; i < newViz.transform.childCount; i++) {
                    var child = newViz.transform.GetChild(i);
                    // Setting the scale to one replaces the prefab scale that SpawnVisualization
                    // copied.
                    child.localPosition = Vector3.zero;
                    child.localRotation = Quaternion.identity;
                    child.localScale = Vector3.one;
                    // DontRequireReceiver lets children without an OnNetworkVisualizationInit
                    // handler pass silently; any handler receives this layer.
                    child.SendMessage("OnNetworkVisualizationInit", layer, SendMessageOptions.DontRequireReceiver);
                }
            } catch (Exception e) {
                // Logging can be suppressed, and execution continues either way: the slot still
                // receives newViz, which may be partly built or null.
                if (!suppressVisualizationErrors) {
                    Debug.LogError("Error creating tile visualization for tile " + tile + " - Visualization state: " + vizState);
                    Debug.LogException(e);
                }
            }
            
            // Finalize visualization
            visualizations[tile] = newViz;

            return vizState;
        }

        /// <summary>
        /// Keys follow the scheme set up in InitVisualizations; an unknown state returns null.
        /// </summary>
        public ConnectivityVisualizationSpecialHeightPlane GetSpecialHeightPlane(ConnectivityVisualizationState state) {
            ConnectivityVisualizationSpecialHeightPlane ret = null;
            visualizationPrefabSpecialHeightPlanes.TryGetValue(state, out ret);
            return ret;
        }

        /// <summary>
        /// The empty tables created here receive prefab registrations, and InitVisualizations later
        /// replaces them.
        /// </summary>
        public void Awake() {
            visualizationPrefabs = new Dictionary<ulong, GameObject>();
            additionalVisualizationPrefabs = new Dictionary<ulong, GameObject>();

            visualizations = new GameObject[World.SizeIndex];

            layer = GetComponent<ConnectivityNetworkLayer>();
        }


    }
}
