/*
 * Base objective asset; each subclass writes its own description for a given event.
 */
using UnityEngine;

namespace BelnoTor {

public abstract class DynamicEventObjective : ScriptableObject {
	public abstract string Description(DynamicWorldEvent dynamicEvent); 
}

}
