/*
 * Help entry asset holding the text, optional image and category shown to the player, saved as
 * game data under helpInfos.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Info", menuName = "Rise of Industry/Help/Info")]
	[SavegameGameDataObject(gameDataType = "helpInfos")]
	public class HelpInfo : ScriptableObject, IGameDataObject
	{
		public string groupName
		{
			get
			{
				return _category.groupName;
			}
		}

		public DataCategory category
		{
			get
			{
				return _category;
			}
		}

		[GameDataObjectProperty(typeof(HelpCategory))]
		[FormerlySerializedAs("category")]
		public HelpCategory _category;

		[TextArea]
		public string info;

		public Texture image;

		[NonLocalizedField]
		public string guid = Guid.NewGuid().ToString();
	}
}
