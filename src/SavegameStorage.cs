using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The savegame files: one "name.sav" each in the Savegames folder of the persistent data path,
	/// holding the savegame as UTF-8 JSON with its header beside the saved data; assets of the game
	/// data are written as references (see GameDataReferenceConverter).
	/// </summary>
	public static class SavegameStorage
	{
		public const string Extension = ".sav";

		public static string folder => System.IO.Path.Combine(Application.persistentDataPath, "Savegames");

		public static string GetSavegamePath(string name)
		{
			return System.IO.Path.Combine(folder, name + Extension);
		}

		public static bool SavegameExists(string name)
		{
			return File.Exists(GetSavegamePath(name));
		}

		public static void SaveSavegame(string name, Savegame savegame, SavegameHeader header)
		{
			SaveSavegameAt(GetSavegamePath(name), savegame, header);
		}

		public static void SaveSavegameAt(string path, Savegame savegame, SavegameHeader header)
		{
			var serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new GameDataReferenceConverter() } });
			JObject data = JObject.FromObject(savegame, serializer);
			data["header"] = JObject.FromObject(header);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			File.WriteAllText(path, data.ToString(Formatting.None), new UTF8Encoding(false));
		}
	}
}
