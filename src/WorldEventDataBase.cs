/*
 * Holds the fields that static and dynamic world events share: name, description, icon, the months
 * it may occur in stored as flags in an int, catalyst buildings and trigger mode.
 */
using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

namespace BelnoTor {

[Serializable]
public class WorldEventDataBase : ScriptableObject {
	[Header("General")]
	public string eventName;
	[TextArea]
	public string description;
	public SVGAsset icon;
	[EnumFlags(typeof(Month))]
	public int when;

	[Header("Catalysts"), GameDataObjectProperty(typeof(Building))]
	public List<Building> catalystBuildings;

	public WorldEventTriggerMode triggerMode;
}

}
