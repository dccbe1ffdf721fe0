namespace BelnoTor
{
	public struct PlacementEvaluation
	{
		/// <summary>
		/// From 0 (worst) to 1 (best).
		/// </summary>
		public float score;

		public bool discard;

		public PlacementEvaluation(float score, bool discard)
		{
			this.score = score;
			this.discard = discard;
		}
	}
}
