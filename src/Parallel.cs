using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Runs loop bodies on worker threads and returns once every iteration has finished.
	/// </summary>
	public static class Parallel
	{
		public static void For(int count, Action<int> action)
		{
			System.Threading.Tasks.Parallel.For(0, count, action);
		}

		/// <summary>
		/// Hands out the iterations in batches of batchSize consecutive indices.
		/// </summary>
		public static void For(int count, int batchSize, Action<int> action)
		{
			For(count, batchSize, (start, end) =>
			{
				for (int i = start; i < end; i++)
				{
					action(i);
				}
			});
		}

		/// <summary>
		/// Calls action once per batch with the batch's first index and the index just past its
		/// last one.
		/// </summary>
		public static void For(int count, int batchSize, Action<int, int> action)
		{
			if (count <= 0)
			{
				return;
			}

			int batchCount = (count + batchSize - 1) / batchSize;
			System.Threading.Tasks.Parallel.For(0, batchCount, batch =>
			{
				int start = batch * batchSize;
				action(start, Math.Min(start + batchSize, count));
			});
		}

		public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
		{
			System.Threading.Tasks.Parallel.ForEach(items, action);
		}
	}
}
