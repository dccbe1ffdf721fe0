/*
 * While the building placement mode is on, highlights only the local player's warehouse nearest
 * the hovered tile, and restores the earlier highlights when the mode ends. Update watches
 * BuildBuildingMode.enabled and calls OnBuildModeEnabled or OnBuildModeDisabled only when that
 * flag changes between frames. The enable step remembers which warehouse highlights were visible,
 * and the disable step hides the one this component showed and shows the remembered ones again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public class ClosestWarehouseTileHighlight : MonoBehaviour
    {
        readonly List<TileHighlight> _enabledBeforeBuildMode = new List<TileHighlight>();
        TileHighlight _current;
        bool _buildModeEnabledPrevFrame;
        
        void OnBuildModeEnabled()
        {
            foreach (var building in ManagerBehaviour<BuildingManager>.instance.buildingsList)
            {
                if (building.GetOwner() != Player.localPlayer) continue;

                var warehouse = building.GetComponent<Warehouse>();
                if (!warehouse) continue;

                var tileHighlight = warehouse.GetComponent<TileHighlight>();
                if (tileHighlight.visible)
                {
                    _enabledBeforeBuildMode.Add(item: tileHighlight);
                }
            }
        }

        void OnBuildModeDisabled()
        {
            if (_current)
            {
                _current.HideTilehighlight();
                _current = null;
            }

            foreach (var tileHighlight in _enabledBeforeBuildMode)
            {
                tileHighlight.ShowTilehighlight();
            }
            _enabledBeforeBuildMode.Clear();
        }

        void UpdateClosestWarehouseTileHighlight()
        {
            // Nothing changes for prefabs without a RecipeUser component. Otherwise every
            // warehouse highlight is hidden each frame, and only the closest one, by squared
            // distance from the hovered tile's position to the building, is shown again.
            if (!BuildBuildingMode.instance.currentPrefab.GetComponent<RecipeUser>())
            {
                return;
            }
            
            var closestSqrDist = float.PositiveInfinity;
            Warehouse closestWarehouse = null;
            foreach (var building in ManagerBehaviour<BuildingManager>.instance.buildingsList)
            {
                if (building.GetOwner() != Player.localPlayer) continue;
                var warehouse = building.GetComponent<Warehouse>();
                if (!warehouse) continue;
                warehouse.GetComponent<TileHighlight>().HideTilehighlight();

                var sqrDist = (Tile.GetPosition(tile: MousePos.tileIndex) - building.transform.position).sqrMagnitude;

                if (sqrDist < closestSqrDist)
                {
                    closestSqrDist = sqrDist;
                    closestWarehouse = warehouse;
                }
            }

            if (closestWarehouse)
            {
                _current = closestWarehouse.GetComponent<TileHighlight>();
                _current.ShowTilehighlight();
            }
        }

        void Update()
        {
            var buildMode = BuildBuildingMode.instance.enabled;

            if (_buildModeEnabledPrevFrame != buildMode)
            {
                if (buildMode) OnBuildModeEnabled();
                else           OnBuildModeDisabled();
            }

            if (buildMode) UpdateClosestWarehouseTileHighlight();

            // Stored after the handlers so the next frame can detect a change. If the mode is
            // already on in the first frame, the change from false still triggers
            // OnBuildModeEnabled.
            _buildModeEnabledPrevFrame = buildMode;
        }
    }
}
