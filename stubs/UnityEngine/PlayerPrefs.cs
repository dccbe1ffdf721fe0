// Stands in for the Unity engine's PlayerPrefs: ints and strings kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;
		private static string loadedFrom;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		private static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					values = new Dictionary<string, object>();
					loadedFrom = path;
					if (File.Exists(path))
					{
						foreach (KeyValuePair<string, JToken> entry in JObject.Parse(File.ReadAllText(path)))
						{
							if (entry.Value.Type == JTokenType.Integer)
								values[entry.Key] = entry.Value.Value<int>();
							else
								values[entry.Key] = entry.Value.Value<string>();
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? string.Empty;
			Save();
		}

		/// <summary>
		/// Writes the whole file on every change, whereas Unity holds changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		private static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}

		/// <summary>Drops the values held in memory so the next access reads the file again.</summary>
		internal static void Unload()
		{
			values = null;
			loadedFrom = null;
		}
	}
}
