using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Reusable dictionaries; a returned dictionary is cleared and handed out again by a later Get.
	/// </summary>
	public static class DictionaryPool<TKey, TValue>
	{
		private static readonly ObjectPool<Dictionary<TKey, TValue>> _pool = new ObjectPool<Dictionary<TKey, TValue>>(() => new Dictionary<TKey, TValue>(), dictionary => dictionary.Clear());

		public static Dictionary<TKey, TValue> Get()
		{
			return _pool.Get();
		}

		public static void Return(Dictionary<TKey, TValue> dictionary)
		{
			_pool.Return(dictionary);
		}
	}
}
