/*
 * Splits the world's tiles into connected groups (blobs) whose labels the caller's comparer
 * accepts as equal, using a breadth-first flood fill over four neighbours. DoLabel scans every
 * tile index and starts a new blob at each tile not yet labeled, and DoLabelBlob grows that blob.
 * While growing, it records neighbours whose label is rejected as contour tiles and sets a flag
 * when the fill steps outside the world. Blobs are grouped by the label of their first tile, and
 * GetBlobs and GetBlobCount read those groups until the next DoLabel call clears them.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	public class BlobLabeler<TLabel>
	{
		private readonly ICollection<int> _labeled = new HashSet<int>();
		/// <summary>
		/// Holds tiles queued for the current blob but not yet processed, so a tile reached from
		/// two sides is enqueued only once.
		/// </summary>
		private readonly ICollection<int> _toLabel = new HashSet<int>();
		private readonly Queue<int> _toLabelQueue = new Queue<int>();

		private readonly IDictionary<TLabel, ICollection<TileBlob<TLabel>>> _blobsByLabel =
			new Dictionary<TLabel, ICollection<TileBlob<TLabel>>>();

		public void DoLabel(Func<int, TLabel> labeler, Func<TLabel, TLabel, bool> comparer)
		{
			_labeled.Clear();
			_blobsByLabel.Clear();

			for (int tile = 0; tile < World.SizeIndex; tile++)
			{
				if (_labeled.Contains(tile))
				{
					continue;
				}

				// The blob takes its seed tile's label, and every later tile is compared against
				// that label. With a non-transitive comparer, the resulting blobs therefore depend
				// on scan order.
				TileBlob<TLabel> blob = AddBlob(labeler(tile));
				DoLabelBlob(blob, tile, labeler, comparer);
			}
		}

		public IEnumerable<TileBlob<TLabel>> GetBlobs(TLabel label) =>
			_blobsByLabel.TryGetValue(label, out ICollection<TileBlob<TLabel>> blobs) ? blobs : Array.Empty<TileBlob<TLabel>>();

		public int GetBlobCount(TLabel label) =>
			_blobsByLabel.TryGetValue(label, out ICollection<TileBlob<TLabel>> blobs) ? blobs.Count : 0;

		private void DoLabelBlob(TileBlob<TLabel> blob, int origin, Func<int, TLabel> labeler,
			Func<TLabel, TLabel, bool> comparer)
		{
			_toLabel.Clear();
			_toLabelQueue.Clear();
			
			_toLabel.Add(origin);
			_toLabelQueue.Enqueue(origin);

			while (_toLabelQueue.Count > 0)
			{
				int currentTile = _toLabelQueue.Dequeue();

				_toLabel.Remove(currentTile);
				blob.tiles.Add(currentTile);

				foreach (int dir in Tile.dir4)
				{
					int nextTile = currentTile + dir;

					Tile.GetCoordinates(nextTile, out int nextX, out int nextY);

					bool valid = Tile.IsValid(nextX, nextY);
					// A neighbour that is in bounds and already queued needs nothing more. One
					// that is out of bounds only marks the blob as touching the world edge.
					if (valid && _toLabel.Contains(nextTile))
					{
						continue;
					}

					if (!valid)
					{
						blob.touchesWorldBoundaries = true;
						continue;
					}

					TLabel label = labeler(nextTile);
					// A rejected neighbour is passed to AddContourTile once for each blob tile
					// next to it, even if another blob has already labeled it.
					if (!comparer(blob.label, label))
					{
						blob.AddContourTile(label, nextTile);
						continue;
					}

					if (!_labeled.Contains(nextTile))
					{
						_toLabel.Add(nextTile);
						_toLabelQueue.Enqueue(nextTile);
					}
				}

				// A tile is marked as labeled only after its neighbours are examined. Later fills,
				// and DoLabel's scan, skip it from then on.
				_labeled.Add(currentTile);
			}
		}

		private TileBlob<TLabel> AddBlob(TLabel label)
		{
			TileBlob<TLabel> blob = new TileBlob<TLabel>(label);

			if (!_blobsByLabel.TryGetValue(label, out ICollection<TileBlob<TLabel>> blobs))
			{
				blobs = new List<TileBlob<TLabel>>();
				_blobsByLabel[label] = blobs;
			}
			
			blobs.Add(blob);

			return blob;
		}
	}
}
