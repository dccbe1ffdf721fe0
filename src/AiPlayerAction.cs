using BehaviorDesigner.Runtime.Tasks;

namespace BelnoTor
{
	/// <summary>
	/// A behaviour tree action of an AI player, run on the brain state the tree holds in its
	/// "state" variable.
	/// </summary>
	public abstract class AiPlayerAction : Action
	{
		public SharedBehaviourTreeAiPlayerBrainState state = new SharedBehaviourTreeAiPlayerBrainState { Name = "state", IsShared = true };

		public override TaskStatus OnUpdate()
		{
			return OnUpdate(state.Value);
		}

		protected abstract TaskStatus OnUpdate(BehaviourTreeAiPlayerBrainState state);
	}
}
