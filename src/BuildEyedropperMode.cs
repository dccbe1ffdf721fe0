/*
 * Edit mode in which the local player points at a building, either to start building a copy of it
 * or, while the settings-only button is held, to copy its settings onto other buildings of the
 * same prefab. Each frame, UpdateInput finds the building under the cursor and drops it if its
 * IBuildModeInfo says it cannot be duplicated. _Update then tints the hovered building or the
 * settings source with replaceMaterial and handles clicks. Original shared materials are kept in
 * sharedMaterialCache so UndoMaterialChanges can put them back; the cache is rebuilt in OnEnable
 * and restored in OnDisable. A duplicate click hands control to BuildBuildingMode, and
 * OnBuildingBuilt later copies the source's settings onto the placed building.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public class BuildEyedropperMode : EditMode
    {
        /// <summary>
        /// Backing field for instance, set in Awake; until then the getter searches the scene for
        /// it.
        /// </summary>
        private static BuildEyedropperMode _instance;

        /// <summary>
        /// Bitmask of layers whose renderers get tinted; VisualsUpdate tests it against 1 &lt;&lt;
        /// layer.
        /// </summary>
        [SerializeField] private LayerMask materialReplaceMask;
        /// <summary>
        /// While this button is held, left clicks copy settings instead of starting a duplicate
        /// build. Other handlers are blocked from it between OnEnable and OnDisable.
        /// </summary>
        [SerializeField, GameDataObjectProperty(typeof(InputButton))] private InputButton eyeDropperSettingsOnlyModeButton;
        [GameDataObjectProperty(typeof(AudioEvent))] public AudioEvent duplicateAudioClip;

        /// <summary>
        /// Null when nothing is under the cursor or when the hovered building refuses duplication.
        /// </summary>
        private Building currentlyHoveredBuilding;
        /// <summary>
        /// Building whose settings are copied. While it is set, it stays tinted in place of the
        /// hovered building. Only OnEnable resets it, so it is still set when OnBuildingBuilt runs
        /// after StopMode.
        /// </summary>
        private Building settingsSource;
        /// <summary>
        /// Maps each tinted renderer to the shared material it had before tinting.
        /// </summary>
        private Dictionary<MeshRenderer, Material> sharedMaterialCache;

        public Material replaceMaterial;

        public static BuildEyedropperMode instance
        {
            get
            {
                // Unity's overloaded null check, so a destroyed instance also triggers a new
                // search.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BuildEyedropperMode>();
                }
                return _instance;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _instance = this;
        }

        protected override void UpdateInput()
        {
            currentlyHoveredBuilding = ManagerBehaviour<BuildingManager>.instance.GetBuilding(MousePos.tileIndex);
            if (!currentlyHoveredBuilding)
            {
                return;
            }
            var moduleInfo = currentlyHoveredBuilding.GetComponent<IBuildModeInfo>();
            // Buildings without an IBuildModeInfo component count as duplicable.
            if (moduleInfo != null && !moduleInfo.CanBeDuplicated())
            {
                currentlyHoveredBuilding = null;
            }
        }

        protected override object GetGameAction()
        {
            return null;
        }

        protected override void _Update()
        {
            // With nothing usable hovered, the tint is removed only when no settings source is
            // set. Otherwise the source keeps the tint from earlier frames.
            if (currentlyHoveredBuilding == null || currentlyHoveredBuilding.buildingOwner != Player.localPlayer)
            {
                if (settingsSource == null)
                {
                    UndoMaterialChanges();
                }
                return;
            }
            if (settingsSource == null)
            {
                VisualsUpdate(currentlyHoveredBuilding.gameObject);
            }
            else
            {
                VisualsUpdate(settingsSource.gameObject);
            }

            // Tinting still happens over UI, but clicks that land on UI are ignored.
            if (Utils.IsPointerOverUI())
            {
                return;
            }

            if (InputManager.GetButton(eyeDropperSettingsOnlyModeButton))
            {
                if (currentlyHoveredBuilding.buildingOwner != Player.localPlayer)
                {
                    return;
                }

                //set source of building settings
                if (Input.GetMouseButtonDown(0))
                {
                    // The first click picks the source. A later click on another building of the
                    // same prefab receives its settings and becomes the new source, so settings
                    // pass along a chain of clicks. A click on a different prefab does nothing.
                    if (settingsSource == null)
                    {
                        settingsSource = currentlyHoveredBuilding;
                    }
                    else if (currentlyHoveredBuilding.prefab == settingsSource.prefab && currentlyHoveredBuilding != settingsSource)
                    {
                        CopyableSettingsUtil.CopySettings(settingsSource.gameObject, currentlyHoveredBuilding.gameObject);
                        settingsSource = currentlyHoveredBuilding;
                    }
                }
            }
            else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if (currentlyHoveredBuilding != null)
                {
                    var module = currentlyHoveredBuilding.GetComponent<Module>();
                    //cannot place more mods than available in this structure
                    if (module && module.moduleOwner.moduleCount >= module.moduleOwner.maxModuleCount)
                    {
                        return;
                    }
                    // Remembered so that OnBuildingBuilt copies this building's settings onto the
                    // copy once it is placed.
                    settingsSource = currentlyHoveredBuilding;
                    // For a module, its owner's GameObject is passed as the last argument; for
                    // other buildings, null is passed.
                    BuildBuildingMode.instance.PrepareAndStart(currentlyHoveredBuilding.prefab, null, OnBuildingBuilt, module ? module.moduleOwner.gameObject : null);
                    // The copy starts with the source's facing, converted from its transform
                    // rotation to a tile Direction.
                    BuildBuildingMode.instance.rotation = (Direction)Tile.GetDirection(settingsSource.transform.rotation);
                    if (duplicateAudioClip)
                    {
                        SoundManager.instance.PlayOneShot(duplicateAudioClip, null, GameOptions.soundEffectsValue, 0);
                    }
                    StopMode();
                }
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();
            settingsSource = null;
            // A fresh cache for each activation, filled by VisualsUpdate.
            sharedMaterialCache = new Dictionary<MeshRenderer, Material>();
            InputManager.instance.SetBlockHandler(InputManager.defaultBlocker, eyeDropperSettingsOnlyModeButton);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // Originals are restored before the mode goes inactive, so no tint outlives it.
            UndoMaterialChanges();
            InputManager.instance.RemoveBlockHandler(InputManager.defaultBlocker, eyeDropperSettingsOnlyModeButton);
        }

        private void OnBuildingBuilt(Building b)
        {
            if (settingsSource != null)
            {
                // The new building becomes the source, so any further copy continues from it.
                CopyableSettingsUtil.CopySettings(settingsSource.gameObject, b.gameObject);
                settingsSource = b;
            }
        }

        private void UndoMaterialChanges()
        {
            // Puts back each cached original, skipping renderers that Unity has destroyed since,
            // then empties the cache.
            foreach (var pair in sharedMaterialCache)
            {
                if (pair.Key != null)
                {
                    pair.Key.sharedMaterial = pair.Value;
                }
            }
            sharedMaterialCache.Clear();
        }

        private void VisualsUpdate(GameObject go, bool undo = true)
        {
            // With undo set, which is the only way it is called here, the previous tint is removed
            // first, so only one object is tinted at a time.
            if (undo)
            {
                UndoMaterialChanges();
            }
            var renderers = go.GetComponentsInChildren<MeshRenderer>();
            foreach (var r in renderers)
            {
                // Renderers are tinted only if their layer is included in the mask; the tile
                // highlight object is never tinted.
                if ((materialReplaceMask.value & (1 << r.gameObject.layer)) != 0 && !r.gameObject.name.Equals("Tilehighlight"))
                {
                    // Only the first material seen is recorded, so replaceMaterial is never stored
                    // as an original.
                    if (!sharedMaterialCache.ContainsKey(r))
                    {
                        sharedMaterialCache.Add(r, r.sharedMaterial);
                    }
                    r.sharedMaterial = replaceMaterial;
                }
            }
        }
    }
}
