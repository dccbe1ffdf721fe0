namespace BelnoTor
{
	/// <summary>
	/// An object whose settings can be copied onto another object of the same kind.
	/// </summary>
	public interface ICopyableSettings
	{
		void WriteMySettingsTo(object target);
	}
}
