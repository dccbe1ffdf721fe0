/*
 * Bit flags for a building's state, combined with bitwise OR.
 */
using System;

namespace BelnoTor
{
	[Flags]
	public enum BuildingStateFlags
	{
		None = 0,
		UserEnabled = 1 << 0,
		IsWorking = 1 << 1,
		CanWork = 1 << 2,
		RequirementsMet = 1 << 3
	}
}
