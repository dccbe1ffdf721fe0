/*
 * Lets a building category inherit its toggle sounds and required permit from the nearest ancestor
 * BuildingCategory that sets them. Each getter returns null when no ancestor sets the value, and
 * the walk stops at the first parent that is not a BuildingCategory.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	[Serializable]
	[CreateAssetMenu(menuName = "Rise of Industry/Category/Building Category")]
	[SavegameGameDataObject(gameDataType = "buildingCategories")]
	public class BuildingCategory : DataCategory
	{
		public override string ToString()
		{
			return "Building Category " + this.categoryName;
		}

		public AudioEvent GetToggleOffAudioEvent()
		{
			if (this.toggleOffAudioEvent)
			{
				return this.toggleOffAudioEvent;
			}
			BuildingCategory buildingCategory = this.parentCategory as BuildingCategory;
			if (buildingCategory != null)
			{
				return buildingCategory.GetToggleOffAudioEvent();
			}
			return null;
		}

		public AudioEvent GetToggleOnAudioEvent()
		{
			if (this.toggleOnAudioEvent)
			{
				return this.toggleOnAudioEvent;
			}
			BuildingCategory buildingCategory = this.parentCategory as BuildingCategory;
			if (buildingCategory != null)
			{
				return buildingCategory.GetToggleOnAudioEvent();
			}
			return null;
		}

		public PermitType GetRequiredPermit()
		{
			PermitType permitType = this.requiredPermit;
			// Unlike the audio getters, this defers to the parent only when the field is an actual
			// null reference, rather than using the object-to-bool conversion.
			if (object.ReferenceEquals(permitType, null))
			{
				BuildingCategory buildingCategory = this.parentCategory as BuildingCategory;
				if (object.ReferenceEquals(buildingCategory, null))
				{
					return null;
				}
				permitType = buildingCategory.GetRequiredPermit();
			}
			return permitType;
		}

		[GameDataObjectProperty(typeof(AudioEvent), null)]
		public AudioEvent toggleOnAudioEvent;

		[GameDataObjectProperty(typeof(AudioEvent), null)]
		public AudioEvent toggleOffAudioEvent;

		[GameDataObjectProperty(typeof(PermitType), null)]
		public PermitType requiredPermit;

		public int allowedWithoutPermit;
	}
}
