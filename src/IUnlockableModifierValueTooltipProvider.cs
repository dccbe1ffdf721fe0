namespace BelnoTor
{
	/// <summary>
	/// The tooltip shown for each value of an UnlockableModifier.
	/// </summary>
	public interface IUnlockableModifierValueTooltipProvider
	{
		string GetTooltip(int index);
	}
}
