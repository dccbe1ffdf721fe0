using System;

namespace BelnoTor
{
	/// <summary>
	/// Why a tile is blocked; a tile keeps the union of its reasons. The Cant* values are masks of
	/// the reasons that forbid an action.
	/// </summary>
	[Flags]
	public enum BlockReason
	{
		None = 0,
		Water = 1 << 0,
		SlopeNtoS = 1 << 1,
		SlopeStoN = 1 << 2,
		SlopeWtoE = 1 << 3,
		SlopeEtoW = 1 << 4,
		DiagonalSlope = 1 << 5,
		Building = 1 << 6,
		ResourceNode = 1 << 7,
		BlockResourceNode = 1 << 8,
		Rails = 1 << 9,
		GroundLayer = 1 << 10,
		GroundLayer2 = 1 << 11,
		Other = 1 << 12,

		Slope = SlopeNtoS | SlopeStoN | SlopeWtoE | SlopeEtoW,
		CantBuild = Water | Slope | DiagonalSlope | Building | ResourceNode | BlockResourceNode | Rails | GroundLayer | GroundLayer2 | Other,
		CantBuildNetwork = Water | DiagonalSlope | Building | ResourceNode | Other,
		CantBuildResourceOnWater = Building | ResourceNode | BlockResourceNode | Rails | GroundLayer | GroundLayer2 | Other,
		CantTerraform = Building | ResourceNode | Rails | GroundLayer | GroundLayer2 | Other
	}
}
