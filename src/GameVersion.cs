using System.Reflection;

namespace BelnoTor
{
	/// <summary>
	/// The version of the running build, taken from the game assembly.
	/// </summary>
	public class GameVersion
	{
		public enum ReleaseType
		{
			PRIVATE,
			PUBLIC
		}

		private static GameVersion _current;

		public string build { get; private set; }
		public ReleaseType releaseType { get; private set; }
		public bool demo { get; private set; }

		/// <summary>
		/// The build with the release type appended for builds that are not public.
		/// </summary>
		public string buildWithAppendedText => releaseType == ReleaseType.PUBLIC ? build : $"{build} ({releaseType})";

		public static GameVersion Get()
		{
			if (_current == null)
			{
				_current = new GameVersion
				{
					build = typeof(GameVersion).Assembly.GetName().Version.ToString(),
					releaseType = ReleaseType.PUBLIC,
					demo = false
				};
			}

			return _current;
		}
	}
}
