using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace BelnoTor
{
	/// <summary>
	/// A saved game: the module it was played with, the world, the world parameters and the saved
	/// managers with their entities. Stored as UTF-8 JSON; the managers are written in binary (see
	/// ManagerSaveData) and stored as one base64 value.
	/// </summary>
	public class Savegame
	{
		private class ManagersConverter : JsonConverter<List<ManagerSaveData>>
		{
			public override void WriteJson(JsonWriter writer, List<ManagerSaveData> value, JsonSerializer serializer)
			{
				using (var stream = new MemoryStream())
				using (var binary = new BinaryWriter(stream))
				{
					binary.Write(value.Count);
					foreach (ManagerSaveData manager in value)
					{
						manager.Serialize(binary);
					}

					binary.Flush();
					writer.WriteValue(stream.ToArray());
				}
			}

			public override List<ManagerSaveData> ReadJson(JsonReader reader, Type objectType, List<ManagerSaveData> existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				var managers = new List<ManagerSaveData>();
				using (var binary = new BinaryReader(new MemoryStream(Convert.FromBase64String((string) reader.Value))))
				{
					int count = binary.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						var manager = new ManagerSaveData();
						manager.Deserialize(binary);
						managers.Add(manager);
					}
				}

				return managers;
			}
		}

		public int version;
		public string module;
		public SavegameWorldData worldData;
		public WorldParameters worldParameters;

		[JsonConverter(typeof(ManagersConverter))]
		public List<ManagerSaveData> managers = new List<ManagerSaveData>();

		/// <summary>
		/// Reads a savegame file's content; data that is no savegame is refused with an
		/// InvalidDataException that says so.
		/// </summary>
		public static Savegame Deserialize(byte[] data)
		{
			Savegame savegame;
			try
			{
				savegame = JsonConvert.DeserializeObject<Savegame>(Encoding.UTF8.GetString(data), new GameDataReferenceConverter());
			}
			catch (Exception e) when (e is JsonException || e is FormatException || e is IOException || e is System.Runtime.Serialization.SerializationException)
			{
				throw new InvalidDataException("This file is not a savegame: " + e.Message, e);
			}

			if (savegame == null || savegame.worldData == null || string.IsNullOrEmpty(savegame.module))
			{
				throw new InvalidDataException("This file is not a savegame.");
			}

			return savegame;
		}
	}
}
