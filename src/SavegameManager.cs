using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Puts the saved fields ([SavegameSerialized]) of each manager ([SavegameManagerObject]) of the
	/// scene back from a savegame.
	/// </summary>
	public class SavegameManager : ManagerBehaviour<SavegameManager>
	{
		private class SavedFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type type = objectType; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsDefined(typeof(SavegameSerializedAttribute), true))
						{
							members.Add(field);
						}
					}
				}

				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new SavedFieldsResolver()
		};

		public IEnumerator<WorldLoadState> LoadSavegame(Savegame savegame)
		{
			var managers = new List<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
			{
				if (behaviour.GetType().IsDefined(typeof(SavegameManagerObjectAttribute), true))
				{
					managers.Add(behaviour);
				}
			}

			for (int i = 0; i < managers.Count; i++)
			{
				yield return new WorldLoadState(managers[i].GetType().Name, i / (float) managers.Count);
				if (savegame.managers.TryGetValue(managers[i].GetType().Name, out string json))
				{
					JsonConvert.PopulateObject(json, managers[i], Settings);
				}
			}
		}
	}
}
