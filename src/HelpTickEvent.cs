namespace BelnoTor
{
	/// <summary>
	/// Dispatched by HelpManager every frame while some help condition is still active.
	/// </summary>
	public struct HelpTickEvent
	{
	}
}
