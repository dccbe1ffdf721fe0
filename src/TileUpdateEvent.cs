namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a tile of the world was updated.
	/// </summary>
	public struct TileUpdateEvent
	{
		public readonly int tile;
		public readonly WorldUpdateMask mask;

		public TileUpdateEvent(int tile, WorldUpdateMask mask)
		{
			this.tile = tile;
			this.mask = mask;
		}
	}
}
