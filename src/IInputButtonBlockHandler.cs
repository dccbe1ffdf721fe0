namespace BelnoTor
{
	/// <summary>
	/// While registered with InputManager for a button, blocks that button whenever ShouldBlock says so.
	/// </summary>
	public interface IInputButtonBlockHandler
	{
		bool ShouldBlock(InputButton button);
	}
}
