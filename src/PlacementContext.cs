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
		/// Region the building should go in, when the search is limited to one.
		/// </summary>
		public Region region;

		public PlacementConnectionTargetType connectionsTargetType = PlacementConnectionTargetType.TILE;

		public int connectionsTarget = -1;

		/// <summary>
		/// Recipe the new building starts with, when it offers it and it is unlocked.
		/// </summary>
		public Recipe recipeToSelectAtStart;
	}
}
