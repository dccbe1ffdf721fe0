namespace BelnoTor
{
	/// <summary>
	/// Plans the residential blocks of a settlement and places its houses.
	/// </summary>
	public interface ISettlementUrbanPlanner
	{
		bool ValidateTile(int tile);

		bool CanPlaceBlockAroundBuilding(Building prefab, int tile, Direction rotation);

		void ExpandUrbanArea(int count = 1, SettlementTier tier = null);
	}
}
