namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the player switches a warehouse dispatch on or off.
	/// </summary>
	public struct ToggleDispatchEvent
	{
	}
}
