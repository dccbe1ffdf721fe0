using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Values that world generation operations leave for the operations after them, by key.
	/// </summary>
	public class WGBlackboard
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public object this[string key]
		{
			get => _values[key];
			set => _values[key] = value;
		}

		/// <summary>
		/// False when the key is missing or holds a value of another type.
		/// </summary>
		public bool TryGetValue<T>(string key, out T value)
		{
			if (_values.TryGetValue(key, out object stored) && stored is T typed)
			{
				value = typed;
				return true;
			}

			value = default(T);
			return false;
		}

		/// <summary>
		/// Throws KeyNotFoundException when no operation stored the key.
		/// </summary>
		public T GetValue<T>(string key)
		{
			return (T) _values[key];
		}
	}
}
