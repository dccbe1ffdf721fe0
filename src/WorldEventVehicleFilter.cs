/*
 * Filter data choosing vehicles by an all flag or an explicit list.
 */
using System;

namespace BelnoTor {

[Serializable]
public class WorldEventVehicleFilter : WorldEventEffectFilterWithAmount {
	public bool fromAll;
	[GameDataObjectProperty]
	public Vehicle[] fromVehicles;
}

}
