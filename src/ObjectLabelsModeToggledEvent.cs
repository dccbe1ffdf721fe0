namespace BelnoTor
{
	/// <summary>
	/// Dispatched when the player switches which labels the map shows over its objects.
	/// </summary>
	public struct ObjectLabelsModeToggledEvent
	{
	}
}
