using System;
using BehaviorDesigner.Runtime;

namespace BelnoTor
{
	/// <summary>
	/// A behaviour tree variable holding a product.
	/// </summary>
	[Serializable]
	public class SharedProductDefinition : SharedVariable<ProductDefinition>
	{
	}
}
