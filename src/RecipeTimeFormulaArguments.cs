namespace BelnoTor
{
	/// <summary>
	/// Names a recipe's time formula can use.
	/// </summary>
	public class RecipeTimeFormulaArguments
	{
		/// <summary>
		/// Days set on the recipe itself.
		/// </summary>
		public readonly float days;

		public readonly int tier;

		public readonly int ingredientCount;

		public readonly int ingredientAmount;

		public readonly int resultAmount;

		public RecipeTimeFormulaArguments(Recipe recipe)
		{
			this.days = recipe.gameDaysForPriceCalculation;
			this.tier = recipe.tier;
			if (recipe.ingredients != null)
			{
				foreach (Product product in recipe.ingredients)
				{
					this.ingredientCount++;
					this.ingredientAmount += product.amount;
				}
			}
			if (recipe.result != null)
			{
				foreach (Product product in recipe.result)
				{
					this.resultAmount += product.amount;
				}
			}
		}
	}
}
