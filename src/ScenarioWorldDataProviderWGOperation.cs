namespace BelnoTor
{
    /// <summary>
    /// Hands the world data of the scenario being started (ScenarioManager.scenarioWorldData, the
    /// world its editor exported) to the import operations after it.
    /// </summary>
    public class ScenarioWorldDataProviderWGOperation : WorldDataProviderWGOperation
    {
        protected override WorldData GetWorldData()
        {
            return ManagerBehaviour<ScenarioManager>.instance.scenarioWorldData;
        }
    }
}
