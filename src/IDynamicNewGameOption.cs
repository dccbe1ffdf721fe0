namespace BelnoTor
{
	/// <summary>
	/// A new-game option whose values are read from game data when the options screen is built.
	/// </summary>
	public interface IDynamicNewGameOption
	{
		void Initialize();
	}
}
