/*
 * Data asset for one season. It holds the month span as SeasonManager reads it, with startMonth
 * inclusive and endMonth exclusive, wrapping past year end when endMonth is lower. It also holds
 * display text and icon, an optional world event and a post-processing profile.
 */
using System;
using SVGImporter;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace BelnoTor
{
	[SavegameGameDataObject(gameDataType = "seasons")]
	[CreateAssetMenu(menuName = "Rise of Industry/Season")]
	[Serializable]
	public class SeasonDefinition : ScriptableObject
	{
		public string seasonName;

		public int startMonth;

		public int endMonth;

		public SVGImage icon;

		public string description;

		public StaticWorldEventData seasonEvent;

		public PostProcessProfile postProcessProfile;
	}
}
