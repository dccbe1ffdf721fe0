namespace Blueprints.BlueprintWorkshopUploader
{
	/// <summary>
	/// Who may see a blueprint in the workshop; the values are the workshop's own.
	/// </summary>
	public enum WorkshopBlueprintVisibility
	{
		PUBLIC = 0,
		FRIENDS_ONLY = 1,
		PRIVATE = 2
	}
}
