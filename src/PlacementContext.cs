namespace BelnoTor
{
	/// <summary>
	/// What a placement is for: who builds, the building it belongs to (hub), and where its
	/// connections must lead. A TILE target below zero means no connection is needed.
	/// </summary>
	public class PlacementContext
	{
		public IActor owner;

		public Building hub;

		/// <summary>
		/// Prefab and tile of a hub that is being placed together with the building, when there is
		/// no placed hub yet.
		/// </summary>
		public Building hubPrefab;

		public int hubTile = -1;

		/// <summary>
		/// Region the building should go in, when the search is limited to one.
		/// </summary>
		public Region region;

		/// <summary>
		/// Zone of an AI player the building should go in, tried before the rest of the region.
		/// </summary>
		public RegionZone zone;

		public PlacementConnectionTargetType connectionsTargetType = PlacementConnectionTargetType.TILE;

		public int connectionsTarget = -1;

		/// <summary>
		/// Recipe the new building starts with, when it offers it and it is unlocked.
		/// </summary>
		public Recipe recipeToSelectAtStart;

		/// <summary>
		/// Recipe the placement is checked against, when not the building's own.
		/// </summary>
		public Recipe recipe;
	}
}
