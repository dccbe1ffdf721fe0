/*
 * Describes a world event whose outcome branches into a positive or a negative effect. It also
 * lists the catalyst technologies, the objective the player works toward and the length in days.
 * Each branch either points to a static event definition with extra effects and two multipliers,
 * or is flagged as having no effect. Every public accessor goes through one private selector, so
 * callers pass a branch type instead of reading the two fields.
 */
using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

namespace BelnoTor {

[Serializable, CreateAssetMenu(menuName = "BelnoTor/Dynamic World Event"), SavegameGameDataObject(gameDataType="dynamicWorldEvents")]
public class DynamicWorldEventData : WorldEventDataBase {
	public enum DynamicEffectType {
		POSITIVE,
		NEGATIVE
	}

	[Serializable]
	public class DynamicWorldEventEffect {
		/// <summary>
		/// When set, HasEffect reports this branch as empty, whatever the other fields hold.
		/// </summary>
		public bool noEffect;

		[GameDataObjectProperty(typeof(StaticWorldEventData))]
		public StaticWorldEventData eventData;
		public List<WorldEventEffectData> additionalEffects;
		/// <summary>
		/// Both multipliers start at 1 for newly created entries.
		/// </summary>
		public float effectModifier = 1f;
		public float durationModifier = 1f;
	}

	[Space(10)]
	public bool allCatalystTechnologiesRequired;
	[GameDataObjectProperty(typeof(TechTreeUnlock))]
	public List<TechTreeUnlock> catalystTechnologies;
	[Space(10), Range(0, 3)]
	public int technologyTierCatalyst; // Not used yet

	[Header("Effects")]
	public DynamicWorldEventEffect positiveEffect;
	public DynamicWorldEventEffect negativeEffect;

	[Header("Objective")]
	[GameDataObjectProperty(typeof(DynamicEventObjective))]
	public DynamicEventObjective objective;

	[Header("Event Duration")]
	public int durationInDays;

	public bool HasEffect(DynamicEffectType effectType) {
		return !GetEffect(effectType).noEffect;
	}

	public StaticWorldEventData GetEvent(DynamicEffectType effectType) {
		return GetEffect(effectType).eventData;
	}

	public float GetDurationModifier(DynamicEffectType effectType) {
		return GetEffect(effectType).durationModifier;
	}

	public List<WorldEventEffectData> GetAddionalEffects(DynamicEffectType effectType) {
		return GetEffect(effectType).additionalEffects;
	}

	public float GetEffectModifier(DynamicEffectType effectType) {
		return GetEffect(effectType).effectModifier;
	}

	/// <summary>
	/// Any value other than POSITIVE selects the negative branch.
	/// </summary>
	private DynamicWorldEventEffect GetEffect(DynamicEffectType effectType) {
		return effectType == DynamicEffectType.POSITIVE ? positiveEffect : negativeEffect;
	}
}

}
