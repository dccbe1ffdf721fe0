namespace BelnoTor
{
	/// <summary>
	/// Updated every frame by CustomUpdateManager instead of its own Update.
	/// </summary>
	public interface ICustomUpdateble
	{
		void CustomUpdate();
	}
}
