namespace BelnoTor
{
	/// <summary>
	/// Puts the world data to import on the blackboard for the import operations after it.
	/// </summary>
	public abstract class WorldDataProviderWGOperation : WGOperation
	{
		public const string WORLD_DATA_BLACKBOARD_ID = "WORLD_DATA_BLACKBOARD_ID";

		protected abstract WorldData GetWorldData();

		public override WGResult Execute(WGBlackboard blackboard)
		{
			WorldData worldData = GetWorldData();
			if (!worldData)
			{
				return WGResult.Fail("No world data to import.");
			}

			if (worldData.height.Count != World.SizeIndex)
			{
				return WGResult.Fail($"The world data is for another map size than {World.Size}.");
			}

			blackboard[WORLD_DATA_BLACKBOARD_ID] = worldData;
			return WGResult.Success();
		}
	}
}
