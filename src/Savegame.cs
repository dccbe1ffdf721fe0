using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace BelnoTor
{
	/// <summary>
	/// A saved game: the module it was played with, the world, the world parameters and the saved
	/// fields of each manager by type name. Stored as UTF-8 JSON.
	/// </summary>
	public class Savegame
	{
		public int version;
		public string module;
		public SavegameWorldData worldData;
		public WorldParameters worldParameters;
		public Dictionary<string, string> managers = new Dictionary<string, string>();

		public static Savegame Deserialize(byte[] data)
		{
			return JsonConvert.DeserializeObject<Savegame>(Encoding.UTF8.GetString(data), new GameDataReferenceConverter(false));
		}
	}
}
