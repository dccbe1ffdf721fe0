/*
 * Holds one connected blob of tiles under a label, its contour tiles grouped by a label key, and a
 * flag for touching the world boundary.
 */
using System.Collections.Generic;

namespace BelnoTor
{
    public class TileBlob<TLabel>
    {
        public TileBlob(TLabel label)
        {
            this.label = label;
        }

        public TLabel label { get; private set; }
        public ICollection<int> tiles => _tiles;
        public IDictionary<TLabel, ICollection<int>> contour => _contour;
        public bool touchesWorldBoundaries { get; set; }

        /// <summary>
        /// Creates the list for a label on first use; since it is a list, the same tile can be
        /// recorded more than once.
        /// </summary>
        public void AddContourTile(TLabel contourLabel, int contourTile)
        {
            if (!_contour.TryGetValue(contourLabel, out ICollection<int> contourInfo))
            {
                contourInfo = new List<int>();
                _contour[contourLabel] = contourInfo;
            }

            contourInfo.Add(contourTile);
        }

        /// <summary>
        /// Returns null, not an empty collection, for a label that has no contour tiles.
        /// </summary>
        public ICollection<int> GetContourTiles(TLabel label)
        {
            if (!_contour.TryGetValue(label, out ICollection<int> tilesInContour))
            {
                return null;
            }

            return tilesInContour;
        }

        #region Internal implementation

        private readonly ICollection<int> _tiles = new HashSet<int>();
        private readonly IDictionary<TLabel, ICollection<int>> _contour = new Dictionary<TLabel, ICollection<int>>();

        #endregion
    }
}
