namespace BelnoTor
{
	/// <summary>
	/// Names a settlement distance formula can use: the tile being placed at (x1, y1) and the tile
	/// it is measured against (x2, y2).
	/// </summary>
	public class SettlementDistanceRestrictionArguments
	{
		public readonly int x1;

		public readonly int y1;

		public readonly int x2;

		public readonly int y2;

		public SettlementDistanceRestrictionArguments(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}
	}
}
