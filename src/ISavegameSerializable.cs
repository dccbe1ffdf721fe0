using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// An object that writes and reads its own savegame data.
	/// </summary>
	public interface ISavegameSerializable
	{
		void Serialize(BinaryWriter writer);
		void Deserialize(BinaryReader reader);
	}
}
