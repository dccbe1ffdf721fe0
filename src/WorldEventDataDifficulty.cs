/*
 * Holds one difficulty level's effects and its minimum and maximum duration, and can build a copy
 * with its own effect objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {

[Serializable]
public class WorldEventDataDifficulty {
	public List<WorldEventEffectData> effects;

	public int durationMin = 30;
	public int durationMax = 30;

	public WorldEventDataDifficulty Clone() {
		var diff = new WorldEventDataDifficulty();
		diff.effects = new List<WorldEventEffectData>();
		foreach (var effect in effects) {
			// Round-tripping each effect through JsonUtility creates new effect objects, so
			// editing the copy's effects leaves this instance's effects unchanged.
			diff.effects.Add(JsonUtility.FromJson<WorldEventEffectData>(JsonUtility.ToJson(effect)));
		}

		diff.durationMin = durationMin;
		diff.durationMax = durationMax;

		return diff;
	}
}

}
