using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Reusable hash sets; a returned set is cleared and handed out again by a later Get.
	/// </summary>
	public static class HashSetPool<T>
	{
		private static readonly ObjectPool<HashSet<T>> _pool = new ObjectPool<HashSet<T>>(() => new HashSet<T>(), set => set.Clear());

		public static HashSet<T> Get()
		{
			return _pool.Get();
		}

		public static void Return(HashSet<T> set)
		{
			_pool.Return(set);
		}
	}
}
