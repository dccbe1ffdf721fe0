using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// What a scenario picked for one effect of a world event: the products, buildings or recipes
	/// that the effect applies to instead of a random one.
	/// </summary>
	[System.Serializable]
	public class WorldEventEffectBuildSettings
	{
		public List<ProductDefinition> products;

		public List<Building> buildings;

		public List<Recipe> recipes;
	}
}
