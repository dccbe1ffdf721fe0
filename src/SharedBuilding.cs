using System;
using BehaviorDesigner.Runtime;

namespace BelnoTor
{
	/// <summary>
	/// A behaviour tree variable holding a building or building prefab.
	/// </summary>
	[Serializable]
	public class SharedBuilding : SharedVariable<Building>
	{
	}
}
