using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Decides an AI player's moves by running its behaviour tree: a turn lasts as long as the tree
	/// answers Running.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "aiPlayerBrains")]
	public class AiPlayerBrain : ScriptableObject
	{
		public AiPlayerBrainState CreateState()
		{
			return new BehaviourTreeAiPlayerBrainState();
		}

		/// <summary>
		/// Hands the state to the player's behaviour tree, in its "state" variable that the
		/// tree's AI player actions share.
		/// </summary>
		public void Initialize(AiPlayer player, AiPlayerBrainState state)
		{
			state.Initialize(player);
			var tree = player.GetComponent<BehaviorTree>();
			if (tree.GetVariable("state") == null)
			{
				tree.SetVariable("state", new SharedBehaviourTreeAiPlayerBrainState());
			}
			tree.SetVariableValue("state", state);
		}

		public AiPlayerTurnResult Tick(AiPlayer player)
		{
			TaskStatus status = player.GetComponent<BehaviorTree>().Tick();
			return status == TaskStatus.Running ? AiPlayerTurnResult.RUNNING : AiPlayerTurnResult.FINISHED;
		}
	}
}
