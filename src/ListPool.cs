using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Reusable lists; a returned list is cleared and handed out again by a later Get.
	/// </summary>
	public static class ListPool<T>
	{
		private static readonly ObjectPool<List<T>> _pool = new ObjectPool<List<T>>(() => new List<T>(), list => list.Clear());

		public static List<T> Get()
		{
			return _pool.Get();
		}

		/// <summary>
		/// A pooled list filled with the given items.
		/// </summary>
		public static List<T> Get(IEnumerable<T> items)
		{
			List<T> list = _pool.Get();
			list.AddRange(items);
			return list;
		}

		/// <summary>
		/// Gives list a pooled list when it is null; a list passed in is kept as it is.
		/// </summary>
		public static void GetIfNull(ref List<T> list)
		{
			if (list == null)
			{
				list = _pool.Get();
			}
		}

		public static void Return(List<T> list)
		{
			_pool.Return(list);
		}
	}
}
