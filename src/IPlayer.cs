namespace BelnoTor
{
	/// <summary>
	/// A company actor: the local player or an AI rival.
	/// </summary>
	public interface IPlayer : IActor
	{
		Building hq { get; set; }
		bool hqBuilt { get; }

		/// <summary>
		/// Takes the company out of the game with all its buildings.
		/// </summary>
		void Kill();
	}
}
