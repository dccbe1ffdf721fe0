using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// A dictionary saved as its entry count followed by the entries; subclasses write and read one
	/// entry, and an entry they can't read back is left out.
	/// </summary>
	public abstract class SavegameDictionary<TKey, TValue> : ISavegameSerializable
	{
		private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

		public Dictionary<TKey, TValue> dictionary
		{
			get { return _dictionary; }
		}

		public void Clear()
		{
			_dictionary.Clear();
		}

		protected abstract void SerializeKeyValue(BinaryWriter writer, KeyValuePair<TKey, TValue> kvp);

		protected abstract bool DeserializeKeyValue(BinaryReader reader, out KeyValuePair<TKey, TValue> kvp);

		public void Serialize(BinaryWriter writer)
		{
			writer.Write(_dictionary.Count);
			foreach (KeyValuePair<TKey, TValue> kvp in _dictionary)
			{
				SerializeKeyValue(writer, kvp);
			}
		}

		public void Deserialize(BinaryReader reader)
		{
			_dictionary.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				KeyValuePair<TKey, TValue> kvp;
				if (DeserializeKeyValue(reader, out kvp))
				{
					_dictionary[kvp.Key] = kvp.Value;
				}
			}
		}
	}
}
