namespace BelnoTor
{
	/// <summary>
	/// A new-game option whose value is any object, with a default.
	/// </summary>
	public interface INewGameOptionGeneric
	{
		object GetDefaultValueObject();
	}

	public interface INewGameOptionGeneric<T> : INewGameOptionGeneric
	{
		T GetDefaultValue();
	}
}
