/*
 * Gathers the current selection: buildings, connectivity tiles with their data, and bridges. It
 * caps the selection at 40 buildings plus bridges and at 400 tiles, and it measures the
 * selection's footprint. CalculateSize snaps a given centre to its tile. It then widens an
 * axis-aligned box of offsets from that centre over the selected tiles, every tile covered by a
 * selected building and both road ends of each bridge. Blueprint.Create reads the resulting width
 * and height.
 */
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    public class BlueprintCreationData
    {
        /// <summary>
        /// Clear restores name to this value; the field initialiser below uses the same text.
        /// </summary>
        public const string defaultName = "New Layout";
        
        public string name = "New Layout";

        public string costString = "0$";
        
        public readonly List<Building> buildings = new List<Building>();
        /// <summary>
        /// IsEmpty and the tile count look only at connectivityTiles; Clear empties
        /// connectivityTilesData along with it.
        /// </summary>
        public readonly List<int> connectivityTiles = new List<int>();
        public readonly List<ConnectivityTileData> connectivityTilesData = new List<ConnectivityTileData>();
        public readonly List<BridgeData> bridges = new List<BridgeData>();

        public int width;
        public int height;

        /// <summary>
        /// Offsets from the snapped centre. Each CalculateSize call resets them to zero, so the box
        /// always contains the centre itself.
        /// </summary>
        private float _minX;
        private float _maxX;
        private float _maxZ;
        private float _minZ;

        public const int maxBuildingsAmount = 40;
        public string maxBuildingsAmountString = maxBuildingsAmount.ToString();

        public const int maxTilesAmount = 400;
        public string maxTilesAmountString = maxTilesAmount.ToString();

        /// <summary>
        /// Bridges count toward the building cap, not the tile cap.
        /// </summary>
        public int selectedBuildingsAmount => buildings.Count + bridges.Count;
        public int selectedTilesAmount => connectivityTiles.Count;
        public string selectedBuildingsAmountString => selectedBuildingsAmount.ToString();
        public string selectedTilesAmountString => selectedTilesAmount.ToString();

        public bool IsEmpty()
        {
            return buildings.Count == 0 && connectivityTiles.Count == 0 && bridges.Count == 0;
        }

        public bool MaxAmountExceeded()
        {
            // The comparison is strictly greater, so exactly 40 buildings or 400 tiles is still
            // allowed.
            return selectedBuildingsAmount > maxBuildingsAmount || selectedTilesAmount > maxTilesAmount;
        }

        public void Clear()
        {
            // Resets only the name and the lists; width, height and costString keep their last
            // values.
            name = defaultName;
            buildings.Clear();
            connectivityTiles.Clear();
            connectivityTilesData.Clear();
            bridges.Clear();
        }

        public void CalculateSize(Vector3 centerPos)
        {
            // Snapping the centre to its tile's position makes the offsets differences between
            // tile positions.
            centerPos = Tile.GetPosition(Tile.GetIndex(centerPos));
            width = 0;
            height = 0;
            _minX = 0;
            _maxX = 0;
            _minZ = 0;
            _maxZ = 0;

            foreach (int tile in this.connectivityTiles)
            {
                ExpandBoundariesToTile(centerPos, tile);
            }

            // One pooled list is reused for every building and cleared before each query, so tiles
            // from different buildings are never mixed.
            var affectedTilesPool = ListPool<int>.Get();
            foreach (Building building in this.buildings)
            {
                affectedTilesPool.Clear();
                building.topology.GetAffectedTiles(affectedTilesPool);
                foreach (int tile in affectedTilesPool)
                {
                    ExpandBoundariesToTile(centerPos, tile);
                }
            }

            // Only the two road ends of a bridge widen the box; the ramp positions are not
            // considered.
            foreach (BridgeData bridge in this.bridges)
            {
                ExpandBoundariesToTile(centerPos, Tile.GetIndex(bridge.roadOnePos));
                ExpandBoundariesToTile(centerPos, Tile.GetIndex(bridge.roadTwoPos));
            }

            // The span plus one counts both end tiles: offsets -2 and 3 give width 6. An empty
            // selection gives 1x1, because every bound stays 0.
            width = Mathf.RoundToInt(Mathf.Abs(_minX - _maxX) + 1);
            height = Mathf.RoundToInt(Mathf.Abs(_minZ - _maxZ) + 1);
        }

        /// <summary>
        /// Widens each axis independently, so a single tile can move the X bounds and the Z bounds
        /// at the same time.
        /// </summary>
        private void ExpandBoundariesToTile(Vector3 centerPos, int tile)
        {
            Vector3 offsetFromCenterPos = Tile.GetPosition(tile) - centerPos;
            {
                float offsetFromCenterPosX = offsetFromCenterPos.x;
                if (offsetFromCenterPosX > _maxX)
                {
                    _maxX = offsetFromCenterPosX;
                }

                if (offsetFromCenterPosX < _minX)
                {
                    _minX = offsetFromCenterPosX;
                }
            }

            {
                float offsetFromCenterPosZ = offsetFromCenterPos.z;

                if (offsetFromCenterPosZ > _maxZ)
                {
                    _maxZ = offsetFromCenterPosZ;
                }

                if (offsetFromCenterPosZ < _minZ)
                {
                    _minZ = offsetFromCenterPosZ;
                }
            }
        }
    }
}
