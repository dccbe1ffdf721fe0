using System;

namespace BelnoTor
{
	/// <summary>
	/// Decoration buildings a settlement type places among its houses, as a share of the houses.
	/// </summary>
	[Serializable]
	public class SettlementDecorationConfig
	{
		[GameDataObjectProperty(typeof(Building))]
		public Building[] prefabs = new Building[0];

		public float density;
	}
}
