namespace BelnoTor
{
	/// <summary>
	/// A new-game option that picks one of a list of values by index.
	/// </summary>
	public interface INewGameOptionIndexable
	{
		string id { get; }

		int initialValueIndex { get; }

		object GetObjectValue(int index);
	}

	public interface INewGameOptionIndexable<T> : INewGameOptionIndexable
	{
		T GetValue(int index);
	}
}
