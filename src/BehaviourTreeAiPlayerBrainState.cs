namespace BelnoTor
{
	/// <summary>
	/// The state that the AI player's behaviour tree reads from its "state" variable.
	/// </summary>
	[SavegameSpecialSerialized]
	public class BehaviourTreeAiPlayerBrainState : AiPlayerBrainState
	{
	}
}
