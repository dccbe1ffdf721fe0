using System.Collections;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A read-only view of a list: reads go to the wrapped list, so later changes to it show.
	/// </summary>
	public struct ReadOnlyList<T> : IReadOnlyList<T>
	{
		private readonly List<T> _data;

		public ReadOnlyList(List<T> data)
		{
			_data = data;
		}

		public int count => _data.Count;

		int IReadOnlyCollection<T>.Count => _data.Count;

		public T this[int index] => _data[index];

		public List<T>.Enumerator GetEnumerator()
		{
			return _data.GetEnumerator();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return _data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _data.GetEnumerator();
		}
	}
}
