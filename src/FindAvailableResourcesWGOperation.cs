/*
 * Runs FindAvailableResources on every region in parallel, so each region's call must not depend
 * on another region's result.
 */
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Find Available Resources")]
    public class FindAvailableResourcesWGOperation : WGOperation
    {
        public override WGResult Execute(WGBlackboard blackboard)
        {
            Parallel.ForEach(RegionManager.instance.regions, r => { r.FindAvailableResources(); });
            return WGResult.Success();
        }
    }
}
