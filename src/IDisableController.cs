namespace BelnoTor
{
	/// <summary>
	/// Shows and hides its GameObject, e.g. with animations in between.
	/// </summary>
	public interface IDisableController
	{
		bool IsEnabled { get; }

		void SetEnabled(bool enabled);

		void Enable();

		void Disable();
	}
}
