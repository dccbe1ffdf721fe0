using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// A set saved as its element count followed by the elements; subclasses write and read one
	/// element, and an element they can't read back is left out.
	/// </summary>
	public abstract class SavegameHashSet<T> : ISavegameSerializable
	{
		private readonly HashSet<T> _set = new HashSet<T>();

		public bool Add(T element)
		{
			return _set.Add(element);
		}

		public bool Remove(T element)
		{
			return _set.Remove(element);
		}

		public bool Contains(T element)
		{
			return _set.Contains(element);
		}

		public abstract void SerializeElement(BinaryWriter writer, T element);

		public abstract bool DeserializeElement(BinaryReader reader, out T element);

		public void Serialize(BinaryWriter writer)
		{
			writer.Write(_set.Count);
			foreach (T element in _set)
			{
				SerializeElement(writer, element);
			}
		}

		public void Deserialize(BinaryReader reader)
		{
			_set.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				T element;
				if (DeserializeElement(reader, out element))
				{
					_set.Add(element);
				}
			}
		}
	}
}
