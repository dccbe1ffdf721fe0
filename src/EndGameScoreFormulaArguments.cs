namespace BelnoTor
{
	/// <summary>
	/// Names the end-game score formula can use.
	/// </summary>
	public class EndGameScoreFormulaArguments
	{
		public readonly float totalAssets;

		public readonly float scoreModifier;

		/// <summary>
		/// Whole 30-day months played.
		/// </summary>
		public readonly int months;

		public EndGameScoreFormulaArguments(float totalAssets, float scoreModifier, int months)
		{
			this.totalAssets = totalAssets;
			this.scoreModifier = scoreModifier;
			this.months = months;
		}
	}
}
