using System;
using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// Saved state of one object: its type and its saved field values by name, written in binary
	/// (see Serializer); subclasses write their own data after it.
	/// </summary>
	[Serializable]
	public class ObjectSaveData
	{
		public string typeName;

		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public virtual void Serialize(BinaryWriter writer)
		{
			writer.Write(typeName ?? string.Empty);
			writer.Write(fields.Count);
			foreach (KeyValuePair<string, object> field in fields)
			{
				writer.Write(field.Key);
				Serializer.Serialize(writer, field.Value);
			}
		}

		public virtual void Deserialize(BinaryReader reader)
		{
			typeName = reader.ReadString();
			fields = new Dictionary<string, object>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string name = reader.ReadString();
				fields[name] = Serializer.Deserialize(reader);
			}
		}
	}
}
