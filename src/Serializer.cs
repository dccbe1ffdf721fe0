using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelnoTor
{
	/// <summary>
	/// Writes serializable values (arrays of numbers or structs) into a binary stream and reads
	/// them back in the same order.
	/// </summary>
	public static class Serializer
	{
		public static void Serialize(BinaryWriter writer, object value)
		{
			writer.Flush();
			new BinaryFormatter().Serialize(writer.BaseStream, value);
		}

		public static object Deserialize(BinaryReader reader)
		{
			return new BinaryFormatter().Deserialize(reader.BaseStream);
		}
	}
}
