namespace BelnoTor
{
	/// <summary>
	/// Gives the current value of a new-game option by its id.
	/// </summary>
	public interface IOptionUIValueRepository
	{
		T GetOptionValue<T>(string optionId);
	}
}
