using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The state that the AI player's behaviour tree reads from its "state" variable: the product
	/// goals it pursues, and the ones it put on hold.
	/// </summary>
	[SavegameSpecialSerialized]
	public class BehaviourTreeAiPlayerBrainState : AiPlayerBrainState
	{
		[SavegameSerialized] private List<AiProductGoal> _productGoals = new List<AiProductGoal>();
		[SavegameSerialized] private List<AiProductGoal> _productGoalsOnHold = new List<AiProductGoal>();

		public ReadOnlyList<AiProductGoal> productGoals => new ReadOnlyList<AiProductGoal>(_productGoals);

		/// <summary>
		/// Whether a goal being pursued delivers the product to the destination.
		/// </summary>
		public bool IsPursuingProductGoal(ProductDefinition product, BuildingLogistics destination)
		{
			foreach (AiProductGoal goal in _productGoals)
			{
				if (goal.product == product && goal.destination == destination)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Pursues a new goal, unless the product already goes to the destination or that goal is on
		/// hold.
		/// </summary>
		public bool TryAddProductGoal(ProductDefinition product, BuildingLogistics destination, bool canBePutOnHold)
		{
			if (IsPursuingProductGoal(product, destination) || _productGoalsOnHold.Exists(g => g.product == product && g.destination == destination))
			{
				return false;
			}
			_productGoals.Add(new AiProductGoal(product, destination, canBePutOnHold));
			return true;
		}

		/// <summary>
		/// Stops pursuing the goal and keeps it among the goals on hold.
		/// </summary>
		public void PutProductGoalOnHold(AiProductGoal goal)
		{
			if (_productGoals.Remove(goal))
			{
				_productGoalsOnHold.Add(goal);
			}
		}
	}
}
