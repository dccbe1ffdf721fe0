/*
 * Shuffles the world parameters' settlement name list in place as a world-generation step, then
 * reports success.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Initialize Name Generator")]
	public class InitializeNameGeneratorWGOperation : WGOperation
	{
		public override WGResult Execute(WGBlackboard blackboard)
		{
			ManagerBehaviour<GameParametersManager>.instance.world.settlementNames.Shuffle();

			return WGResult.Success();
		}
	}
}
