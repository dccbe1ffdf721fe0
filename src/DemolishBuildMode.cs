/*
 * Lets the player drag a rectangle across the map and demolish what lies in it. While the left
 * button is held, UpdateInput rebuilds the selection from the tiles between the drag start and the
 * current tile, highlights it and sums the refund. On release, EndDragging either demolishes at
 * once or, when a refund is due and confirmation is on, shows a popup whose answer arrives through
 * OnPopupClosed. startTile and endTile at -1 mean no drag is in progress, and ClearPreview resets
 * them after every demolish or cancel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public class DemolishBuildMode : EditMode
    {
        [Header("Debug")]
        public int startTile = -1;
        public int endTile = -1;
        public int debugStartX = -1, debugStartY = -1, debugEndX = -1, debugEndY = -1;
        
        /// <summary>
        /// Set in Awake, so the FindObjectOfType fallback only matters if the getter runs first.
        /// </summary>
        private static DemolishBuildMode _instance;
        public static DemolishBuildMode instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<DemolishBuildMode>();
                }
                return _instance;
            }
        }

        public ConfirmationPopup popup;
        
        public Color hoverHighlightColor = Color.red;
        public float hoverHighlightThickness = 0.025f;

        public Material demolishMaterial;
        public Material overdrawDemolishMaterial;

        List<IDemolishable> currentlySelectedObjects = new List<IDemolishable>();
        [SerializeField]
        List<int> currentlySelectedTiles = new List<int>();
        /// <summary>
        /// Empty object created on enable and destroyed on disable; DoDragging moves it above the
        /// drag's end tile.
        /// </summary>
        private GameObject tooltipContext;
        /// <summary>
        /// Money shown in the confirmation popup, recomputed on every frame of the drag.
        /// </summary>
        private double currentlySelectedRefund;

        protected override void Awake()
        {
            base.Awake();

            _instance = this;

            // The popup's closing is routed to OnPopupClosed here, once per component.
            if (popup)
            {
                popup.popupClosed += OnPopupClosed;
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            startTile = -1;
            endTile = -1;
            tooltipContext = new GameObject(name: "TooltipContext");
        }

        public override void OnDisable()
        {
            base.OnDisable();

            startTile = -1;
            endTile = -1;
            
            ClearPreview();
            
            currentlySelectedObjects.Clear();

            // A pending popup opened by this mode is cancelled so it cannot act after the mode is
            // gone.
            if (popup && popup.visible && popup.context == this)
            {
                popup.Cancel();
            }

            Destroy(obj : tooltipContext);
        }

        public override void Update()
        {
            // While the popup is open, input and per-frame work pause, so the selection stays
            // fixed until the answer arrives.
            if (popup && popup.visible)
            {
                return;
            }

            base.Update();

            foreach (var entry in currentlySelectedObjects)
            {
                entry.demolishableRenderer.UpdateHighlightRenderer();
            }
        }

        protected override void UpdateInput()
        {
            // Input is ignored over UI, while input is locked, or while the demolish manager
            // disallows demolition.
            if (Utils.IsPointerOverUI() || InputManager.IsInputLocked || !ManagerBehaviour<DemolishManager>.instance.AllowDemolish())
            {
                return;
            }

            if (Input.GetMouseButton(button : 0))
            {
                DoDragging();

                if (startTile != -1 && endTile != -1)
                {
                    // The selection is rebuilt on every frame of the drag: first the tiles of the
                    // current rectangle, then the local player's demolishables on them.
                    currentlySelectedTiles.Clear();
                    Tile.GetAllTilesRect(tile1 : startTile, tile2 : endTile, result : currentlySelectedTiles);
                    
                    foreach (var obj in currentlySelectedObjects)
                    {
                        Object uObj = obj as Object;
                        if (uObj != null && !uObj)
                        {
                            Debug.LogError(message : "Destroyed game object found in selected demolishables list!");
                        }
                        else
                        {
                            obj.DestroyDemolishable();
                        }
                    }
                    
                    currentlySelectedObjects.Clear();

                    ManagerBehaviour<DemolishManager>.instance.GetDemolishables(actor : Player.localPlayer, 
                                                                                tiles : currentlySelectedTiles, 
                                                                                preAlloc : currentlySelectedObjects);
                    foreach (var obj in currentlySelectedObjects)
                    {
                        OnObjectWasSelected(obj : obj);
                    }

                    // Buildings still in the undo stack refund what was paid to build them, and
                    // everything else refunds its refundAmount. For example, one such building
                    // paid 500 plus two objects refunding 50 each gives 600.
                    currentlySelectedRefund = 0;
                    for (int i = 0; i < currentlySelectedObjects.Count; i++)
                    {
                        var building = currentlySelectedObjects[index : i] as Building;

                        if (building && ManagerBehaviour<BuildModeUndo>.instance.IsInStack(building: building))
                        {
                            currentlySelectedRefund += building.paidToBuildAmount;
                        }
                        else
                        {
                            currentlySelectedRefund += currentlySelectedObjects[index : i].refundAmount;
                        }
                    }

                    return;
                }
            }
            else if (startTile != -1)
            {
                EndDragging();
            }
        }

        protected override void _Update()
        {
            if (startTile == -1 || endTile == -1)
            {
                SimpleTooltip.CloseTooltip();
            }
        }

        protected override object GetGameAction()
        {
            return null;
        }
        
        private void DoDragging()
        {
            if (startTile == -1) startTile = GetCurrentTile(0);
            endTile = GetCurrentTile(0);

            Vector3 position = Tile.GetPositionTileCenter(tile: endTile);
            position.y = 4.8f;
            tooltipContext.transform.position = position;
        }

        /// <summary>
        /// Clamps the mouse tile into padding..World.Size-1-padding on both axes, so a drag past
        /// the map edge stays on the border tile. With padding 0 and size 256, x = 300 becomes 255.
        /// </summary>
        int GetCurrentTile(int padding)
        {
            Vector2Int pixelCoordinates = Vector2Int.zero;
            pixelCoordinates.x = Mathf.Clamp(value: MousePos.tileX, min: padding, max: (World.Size - 1) - padding);
            pixelCoordinates.y = Mathf.Clamp(value: MousePos.tileY, min: padding, max: (World.Size - 1) - padding);
            return Tile.GetIndex(pixelCoordinates: pixelCoordinates);
        }

        void EndDragging()
        {
            if (popup)
            {
                // Confirmation is asked only when a popup exists, the refund is positive and the
                // option is on; otherwise demolition is immediate.
                if (currentlySelectedRefund > 0 && GameOptions.demolishConfirmation)
                {
                    EnableConfirmationPopup();
                    return;
                }
            }

            DoDemolish();
        }

        /// <summary>
        /// Highlights are cleared before Demolish.All runs, and static batching is refreshed for
        /// all regions afterwards.
        /// </summary>
        void DoDemolish()
        {
            ClearPreview();
            Demolish.All(demolishables: currentlySelectedObjects, demolisher: Player.localPlayer);
            currentlySelectedObjects.Clear();

            ManagerBehaviour<StaticBatching>.instance.UpdateAllRegions();
        }

        void OnObjectWasSelected(IDemolishable obj)
        {
            obj.demolishableRenderer?.OnEnableHighlight();
        }

        void OnObjectWasDeselected(IDemolishable obj)
        {
            obj.demolishableRenderer?.OnDisableHighlight();
        }

        /// <summary>
        /// Places the popup at the average position of selected objects that have a visualization
        /// and require a popup. The refund is truncated to an int, so 600.7 shows as 600.
        /// </summary>
        private void EnableConfirmationPopup()
        {
            Vector3 buildingsPosition = Vector3.zero;
            int buildingCount = 0;
            foreach (IDemolishable demolishable in this.currentlySelectedObjects)
            {
                if (!object.Equals(objA : demolishable.visualization, objB : null) && demolishable.requiresPopup)
                {
                    buildingsPosition += demolishable.visualization.transform.position;
                    buildingCount++;
                }
            }
            buildingsPosition /= buildingCount;
            this.popup.Show(context : this, targetWorldPosition : buildingsPosition, refundAmount : (int) this.currentlySelectedRefund);
        }

        /// <summary>
        /// Cancelling drops the selection without demolishing, and confirming runs the same path as
        /// an immediate demolish.
        /// </summary>
        void OnPopupClosed(bool confirmed)
        {
            if (!confirmed)
            {
                ClearPreview();
                currentlySelectedObjects.Clear();
                return;
            }
            DoDemolish();
        }

        void ClearPreview()
        {
            foreach (var area in currentlySelectedObjects)
            {
                area.demolishableRenderer.OnDisableHighlight();
            }

            startTile = -1;
            endTile = -1;
        }
    }
}
