/*
 * Pairs a set of tile indices with the region centers placed inside it, and finds which of those
 * regions lies nearest to a point.
 */
using System.Collections.Generic;

namespace BelnoTor
{
    public class RegionGroup
    {
        public RegionGroup(IEnumerable<int> tiles)
        {
            _tiles = new HashSet<int>(tiles);
        }

        public ICollection<int> tiles => _tiles;
        public ICollection<WGRegionData> regions => _regions;

        /// <summary>
        /// Compares squared distances, which order the same as real ones; ties keep the earlier
        /// region, and an empty region list returns null.
        /// </summary>
        public WGRegionData FindClosestRegion(Int2 p)
        {
            WGRegionData closest = null;
            float minSqDistance = float.PositiveInfinity;

            foreach (WGRegionData region in _regions)
            {
                float sqDistance = DistanceMetrics.EuclideanSquared(p, region.center);

                if (sqDistance < minSqDistance)
                {
                    minSqDistance = sqDistance;
                    closest = region;
                }
            }

            return closest;
        }

        #region Internal implementation

        private readonly ICollection<int> _tiles;
        private readonly ICollection<WGRegionData> _regions = new List<WGRegionData>();

        #endregion
    }
}
