using System;
using BehaviorDesigner.Runtime;

namespace BelnoTor
{
	/// <summary>
	/// A behaviour tree variable holding the AI player's brain state.
	/// </summary>
	[Serializable]
	public class SharedBehaviourTreeAiPlayerBrainState : SharedVariable<BehaviourTreeAiPlayerBrainState>
	{
	}
}
