using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The world and difficulty parameters of the running game and the new game options chosen.
	/// </summary>
	[SavegameManagerObject]
	public class GameParametersManager : ManagerBehaviour<GameParametersManager>
	{
		[SavegameSerialized]
		public WorldParameters world = new WorldParameters();

		[SavegameSerialized]
		public DifficultyParameters difficulty = new DifficultyParameters();

		[SavegameSerialized]
		public List<KeyValuePair<string, int>> optionSelections;
	}
}
