using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelnoTor
{
	/// <summary>
	/// Writes serializable values (arrays of numbers or structs, or null) into a binary stream and
	/// reads them back in the same order.
	/// </summary>
	public static class Serializer
	{
		public static void Serialize(BinaryWriter writer, object value)
		{
			writer.Write(value != null);
			writer.Flush();
			if (value != null)
			{
				new BinaryFormatter().Serialize(writer.BaseStream, value);
			}
		}

		public static object Deserialize(BinaryReader reader)
		{
			return reader.ReadBoolean() ? new BinaryFormatter().Deserialize(reader.BaseStream) : null;
		}
	}
}
