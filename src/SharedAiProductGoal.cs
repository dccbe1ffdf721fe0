using System;
using BehaviorDesigner.Runtime;

namespace BelnoTor
{
	/// <summary>
	/// A behaviour tree variable holding a product goal.
	/// </summary>
	[Serializable]
	public class SharedAiProductGoal : SharedVariable<AiProductGoal>
	{
	}
}
