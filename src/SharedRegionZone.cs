using System;
using BehaviorDesigner.Runtime;

namespace BelnoTor
{
	/// <summary>
	/// A behaviour tree variable holding a zone of an owned region.
	/// </summary>
	[Serializable]
	public class SharedRegionZone : SharedVariable<RegionZone>
	{
	}
}
