namespace BelnoTor
{
	/// <summary>
	/// Holds the visual theme in use.
	/// </summary>
	public class ThemeManager : ManagerBehaviour<ThemeManager>
	{
		public Theme theme;
	}
}
