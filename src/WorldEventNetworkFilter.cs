/*
 * Filter naming a network by string, with Road as the default.
 */
using System;

namespace BelnoTor {

[Serializable]
public class WorldEventNetworkFilter : WorldEventEffectFilter {
	public string network = "Road";
}

}
