namespace BelnoTor
{
	/// <summary>
	/// Estimated cost from one tile to another.
	/// </summary>
	public delegate int PathfinderHeuristics(int from, int to);
}
