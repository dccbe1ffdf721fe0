/*
 * Base for operations that load saved world data: OnExecuting reads the provider's WorldData from
 * the blackboard before Execute runs.
 */
namespace BelnoTor
{
    public abstract class ImportWGOperation : WGOperation
    {
        protected WorldData worldData { get; private set; }

        public override void OnExecuting(WGBlackboard blackboard)
        {
            base.OnExecuting(blackboard);

            // A WorldData provider must already have stored its data under this key.
            worldData = blackboard.GetValue<WorldData>(WorldDataProviderWGOperation.WORLD_DATA_BLACKBOARD_ID);
        }
    }
}
