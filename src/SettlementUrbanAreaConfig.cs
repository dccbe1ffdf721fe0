namespace BelnoTor
{
	/// <summary>
	/// The size of a settlement's urban area around its town center and of the residential blocks
	/// planned in it, in tiles.
	/// </summary>
	[System.Serializable]
	public class SettlementUrbanAreaConfig
	{
		public int urbanAreaRadius = 4;

		public int minBlockWidth = 2;

		public int maxBlockWidth = 4;

		public int minBlockHeight = 2;

		public int maxBlockHeight = 4;

		/// <summary>
		/// Blocks smaller than this are made taller until they reach it.
		/// </summary>
		public int minBlockArea = 4;
	}
}
