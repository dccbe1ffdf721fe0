/*
 * Keeps a region's center and its tile sets: all tiles, with land and water kept as subsets, plus
 * the border data used once borders are generated.
 */
using System.Collections.Generic;

namespace BelnoTor
{
    public class WGRegionData
    {
        public WGRegionData(Int2 center)
        {
            this.center = center;
        }

        public Int2 center { get; private set; }
        public HashSet<int> tiles { get; } = new HashSet<int>();
        public HashSet<int> landTiles { get; } = new HashSet<int>();
        public HashSet<int> waterTiles { get; } = new HashSet<int>();
        public int tileCount => tiles.Count;
        public int landTileCount => landTiles.Count;
        public int waterTileCount => waterTiles.Count;

        public List<RegionBorder> borders { get; } = new List<RegionBorder>();
        public List<int> borderTiles { get; } = new List<int>();

        /// <summary>
        /// AddTile and RemoveTile change only tiles. AddLandTile and AddWaterTile also record the
        /// tile in their subset, and those subsets are what landTileCount and waterTileCount count.
        /// </summary>
        public void AddTile(int tile)
        {
            tiles.Add(tile);
        }

        public void RemoveTile(int tile)
        {
            tiles.Remove(tile);
        }

        public void AddLandTile(int tile)
        {
            AddTile(tile);
            landTiles.Add(tile);
        }

        public void AddWaterTile(int tile)
        {
            AddTile(tile);
            waterTiles.Add(tile);
        }

        public bool Contains(int tile)
        {
            return tiles.Contains(tile);
        }

        public void Clear()
        {
            // Resets the center to zero and empties every set, as if the region were newly built
            // at the origin.
            center = Int2.zero;
            tiles.Clear();
            landTiles.Clear();
            waterTiles.Clear();
            borders.Clear();
            borderTiles.Clear();
        }

        public void GenerateBorders(float borderThickness)
        {
            // Execute reads borderTiles and borders right after this call.
            RegionBorderGenerator.GenerateBordersForRegion(this, borderThickness);
        }
    }
}
