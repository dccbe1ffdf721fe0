/*
 * Computes the tile bounding box of a blueprint's connectivity tiles, of every tile its buildings'
 * topologies cover and of both road ends of each bridge. It takes the tile at the middle of that
 * box as the origin and turns building, module and tile positions into offsets from it. Init must
 * run before the GetPosition methods, which all read centralPosition.
 */
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    /// <summary>
    /// Finds the central position of a selection (the tile in the middle of its bounds) and gives
    /// world positions relative to it.
    /// </summary>
    public class BlueprintPositionsCalculator
    {
        public Vector3 centralPosition { get; private set; }

        private int _minX;
        private int _maxX;
        private int _minY;
        private int _maxY;
        private bool _hasTiles;

        public void Init(BlueprintCreationData blueprintData)
        {
            // Resetting the flag makes a second Init start from fresh bounds instead of widening
            // the previous selection's box.
            _hasTiles = false;

            foreach (int tile in blueprintData.connectivityTiles)
            {
                AddTile(tile);
            }

            List<int> affectedTiles = new List<int>();
            foreach (Building building in blueprintData.buildings)
            {
                // The list is reused across buildings, so it is cleared before each topology fills
                // it.
                affectedTiles.Clear();
                building.topology.GetAffectedTiles(affectedTiles);
                foreach (int tile in affectedTiles)
                {
                    AddTile(tile);
                }
            }

            foreach (BridgeData bridge in blueprintData.bridges)
            {
                AddTile(Tile.GetIndex(bridge.roadOnePos));
                AddTile(Tile.GetIndex(bridge.roadTwoPos));
            }

            // Integer division rounds the middle down for non-negative coordinates: bounds x 3 to
            // 6 and y 2 to 2 give tile (4, 2). With no tiles at all the origin is the world zero
            // vector.
            centralPosition = _hasTiles ? Tile.GetPosition(Tile.GetIndex((_minX + _maxX) / 2, (_minY + _maxY) / 2)) : Vector3.zero;
        }

        public Vector3 GetPosition(Building building)
        {
            return building.transform.position - centralPosition;
        }

        public Vector3 GetPosition(Module module)
        {
            return module.building.transform.position - centralPosition;
        }

        public Vector3 GetPositionForConnectivityTile(int tile)
        {
            return Tile.GetPosition(tile) - centralPosition;
        }

        private void AddTile(int tile)
        {
            Tile.GetCoordinates(tile, out int x, out int y);
            // The first tile seeds all four bounds, so the box never starts from stale or zero
            // values.
            if (!_hasTiles)
            {
                _minX = _maxX = x;
                _minY = _maxY = y;
                _hasTiles = true;
                return;
            }

            _minX = Mathf.Min(_minX, x);
            _maxX = Mathf.Max(_maxX, x);
            _minY = Mathf.Min(_minY, y);
            _maxY = Mathf.Max(_maxY, y);
        }
    }
}
