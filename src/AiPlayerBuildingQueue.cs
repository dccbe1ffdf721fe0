namespace BelnoTor
{
	/// <summary>
	/// An AI player's building queue, which also knows the AI's headquarters.
	/// </summary>
	public class AiPlayerBuildingQueue : ActorBuildingQueue
	{
		[GameDataObjectProperty(typeof(Building))]
		public Building hqPrefab;

		/// <summary>
		/// Queues the headquarters somewhere in the region.
		/// </summary>
		public void BuildHq(Region region, BuildingQueueRequestHandledDelegate callback = null)
		{
			var context = new PlacementContext
			{
				owner = actor,
				region = region
			};
			RequestBuilding(hqPrefab, context, callback);
		}
	}
}
