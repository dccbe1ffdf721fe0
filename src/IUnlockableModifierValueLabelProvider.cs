namespace BelnoTor
{
	/// <summary>
	/// The label shown for each value of an UnlockableModifier.
	/// </summary>
	public interface IUnlockableModifierValueLabelProvider
	{
		string GetLabel(int index);
	}
}
