using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Result of a path search: the tiles from start to target, in order, when one was found.
	/// </summary>
	public class Path
	{
		public bool wasFound;

		public List<int> tiles = new List<int>();

		/// <summary>
		/// Summed step costs along the path.
		/// </summary>
		public int cost;

		public int start = -1;

		public int target = -1;

		private volatile bool _isReady = true;

		private int _generation;

		/// <summary>
		/// False while a threaded search still fills the path.
		/// </summary>
		public bool isReady
		{
			get
			{
				return this._isReady;
			}
			set
			{
				this._isReady = value;
			}
		}

		/// <summary>
		/// Counts resets and invalidations; a threaded search writes its result only if it did
		/// not change meanwhile.
		/// </summary>
		public int generation
		{
			get
			{
				return this._generation;
			}
		}

		/// <summary>
		/// Marks the path as not found; a search still running for it is dropped.
		/// </summary>
		public void ForceInvalidation()
		{
			lock (this)
			{
				this._generation++;
				this.wasFound = false;
				this._isReady = true;
				System.Threading.Monitor.PulseAll(this);
			}
		}

		/// <summary>
		/// Empties the path for reuse from Pathfinding.pathPool.
		/// </summary>
		public void Reset()
		{
			lock (this)
			{
				this._generation++;
				this.wasFound = false;
				this.tiles.Clear();
				this.cost = 0;
				this.start = -1;
				this.target = -1;
				this._isReady = true;
				System.Threading.Monitor.PulseAll(this);
			}
		}

		/// <summary>
		/// Blocks until a threaded search has filled the path, at most millisecondsTimeout (-1
		/// waits as long as it takes); false when the time ran out first.
		/// </summary>
		public bool WaitForReady(int millisecondsTimeout)
		{
			lock (this)
			{
				while (!this._isReady)
				{
					if (!System.Threading.Monitor.Wait(this, millisecondsTimeout))
					{
						return this._isReady;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// File path helpers of System.IO.Path, for the files of this namespace that call them as Path.X.
		/// </summary>
		public static string Combine(string path1, string path2)
		{
			return System.IO.Path.Combine(path1, path2);
		}

		public static string GetExtension(string path)
		{
			return System.IO.Path.GetExtension(path);
		}
	}
}
