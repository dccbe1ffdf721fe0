/*
 * Base class for the map editing modes, which share one static registry and are switched on and
 * off through the component's enabled flag. StartMode stops every other running mode, so a mode
 * started this way is the only one running, and it dispatches an EditModeStartEvent. A mode stops
 * through StopMode, right-click, Escape or StopEditModes. OnEnable and OnDisable swap the cursor,
 * show and lock the grid overlay and later restore the previous overlay, and raise modeEnabled and
 * modeDisabled. Each frame, Update calls the subclass's UpdateInput and then _Update unless input
 * is blocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public abstract class EditMode : MonoBehaviour, IWorldReadyListener
    {
        public bool requiresTerraforming;
        
        public Texture2D customCursor;

        public bool disallowed;

        string _lastOverlayMode;

        /// <summary>
        /// Every edit mode registers here in Awake and leaves in OnDestroy; editModes wraps the
        /// list read-only on each access.
        /// </summary>
        static readonly List<EditMode> _editModes = new List<EditMode>();
        public static ReadOnlyList<EditMode> editModes =>
            new ReadOnlyList<EditMode>(data : _editModes);

        /// <summary>
        /// Returns true if at least one enabled mode other than except was stopped.
        /// </summary>
        public static bool StopEditModes(EditMode except = null)
        {
            var anythingStopped = false;
            foreach (var editMode in _editModes)
            {
                if (except != editMode && editMode.enabled)
                {
                    editMode.StopMode();
                    anythingStopped = true;
                }
            }

            return anythingStopped;
        }

        public static bool IsAnyEditModeCurrentlyActive(EditMode except = null)
        {
            foreach (var editMode in _editModes)
            {
                if (editMode != except && editMode.enabled)
                {
                    return true;
                }
            }

            return false;
        }

        protected abstract void UpdateInput();
        protected abstract void _Update();

        /// <summary>
        /// Subclasses return true to keep updating while the pointer is over UI.
        /// </summary>
        protected virtual bool updateIfPointerOverUI => false;

        public event Action<EditMode> modeEnabled;

        public event Action<EditMode> modeDisabled;

        protected virtual void Awake()
        {
            _editModes.Add(item :this);
        }

        /// <summary>
        /// Registers an Escape handler at priority 400. It stops this mode if it is running and
        /// reports the key as handled; when the mode is off, it lets the key pass.
        /// </summary>
        public virtual void Start()
        {
            //register to escape control
            ManagerBehaviour<EscapeControl>.instance.RegisterHandler(handler: () =>
            {
                if (enabled)
                {
                    StopMode();
                    return true;
                }
                return false;
            }, priority: 400);
        }

        public virtual void OnEnable()
        {
            if (!Utils.IsNull(obj: customCursor))
            {
                UnityCursor.SetCursor(texture: customCursor, hotspot: new Vector2(x: 0, y: 0), mode: CursorMode.Auto);
            }

            // The current overlay id is saved before the grid is forced on and locked, so
            // OnDisable can restore it.
            _lastOverlayMode = ManagerBehaviour<MapOverlayManager>.instance.currentOverlay?.id;
            var gridOverlay = ManagerBehaviour<MapOverlayManager>.instance.GetOverlay<WorldGrid>(uid: "grid");
            if (gridOverlay)
            {
                ManagerBehaviour<MapOverlayManager>.instance.ShowOverlay(uid : gridOverlay.id);
                gridOverlay.SetLocked(isLocked: true);
            }
            if (modeEnabled != null) modeEnabled.Invoke(obj: this);

        }

        public virtual void OnDisable()
        {
            var gridOverlay = ManagerBehaviour<MapOverlayManager>.instance.GetOverlay<WorldGrid>(uid: "grid");
            // The previous overlay is restored only if the grid is still the current one, and if
            // none was saved the overlay is hidden.
            if (gridOverlay && ManagerBehaviour<MapOverlayManager>.instance.currentOverlay?.id == gridOverlay.id)
            {
                gridOverlay.SetLocked(isLocked: false);
                if (string.IsNullOrEmpty(value: _lastOverlayMode))
                {
                    ManagerBehaviour<MapOverlayManager>.instance.HideOverlay();
                }
                else
                {
                    ManagerBehaviour<MapOverlayManager>.instance.ShowOverlay(uid: _lastOverlayMode);
                }
            }
            
            if (!Utils.IsNull(obj: customCursor))
            {
                UnityCursor.SetCursor(texture: null, hotspot: Vector2.zero, mode: CursorMode.Auto);
            }
            if (modeDisabled != null) modeDisabled.Invoke(obj: this);

        }

        public virtual void StartMode()
        {
            if (disallowed)
            {
                return;
            }
            // A running mode is stopped first, so starting it again runs its OnDisable and then
            // its OnEnable.
            if (enabled)
            {
                StopMode();
            }
            if (IsAnyEditModeCurrentlyActive(except: this))
            {
                StopEditModes(except: this);
            }
            
            enabled = true;
            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(obj: new EditModeStartEvent(editMode: this));
        }

        public void StopModeIfRunning()
        {
            if (enabled)
            {
                StopMode();
            }
        }

        public virtual void StopMode()
        {
            enabled = false;
        }

        public virtual void OnDestroy()
        {
            _editModes.Remove(item : this);
        }

        public virtual void Update()
        {
            if (InputManager.IsInputLocked || 
                (!updateIfPointerOverUI && Utils.IsPointerOverUI()))
            {
                return;
            }

            // Right-click stops the mode except during a tutorial. Input is read before _Update so
            // the update works on this frame's input.
            if (!ManagerBehaviour<TutorialManager>.instance.isTutorialActive && Input.GetMouseButtonDown(button : 1))
            {
                StopMode();
                return;
            }

            UpdateInput();
            _Update();
        }

        protected void UpdateTooltip(string text)
        {
            SimpleTooltip.OpenTooltip(str : text.ToUpper(), context : ManagerBehaviour<RectTransformMouseTrack>.instance.transform, Vector3.zero, false);
        }

        protected virtual object GetGameAction() => null;

        public virtual void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            // Modes that need terraforming destroy themselves when the difficulty has terraforming
            // turned off.
            if (requiresTerraforming && !ManagerBehaviour<GameParametersManager>.instance.difficulty.terraforming)
            {
                Destroy(obj : this);
            }
        }
    }
}
