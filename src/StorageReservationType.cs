namespace BelnoTor
{
	/// <summary>
	/// Whether a storage reservation keeps room for products to come (PUT) or products to be taken
	/// (PULL).
	/// </summary>
	public enum StorageReservationType
	{
		PUT,
		PULL
	}
}
