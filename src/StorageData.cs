namespace BelnoTor
{
	/// <summary>
	/// Stock of one product in a storage and the amounts reserved to be put and pulled; data holds
	/// the reserved amounts by StorageReservationType.
	/// </summary>
	[SavegameSpecialSerialized]
	public class StorageData
	{
		[SavegameSerialized]
		public int storage;

		[SavegameSerialized]
		public readonly int[] data = new int[2];

		public int puts
		{
			get { return data[(int) StorageReservationType.PUT]; }
			set { data[(int) StorageReservationType.PUT] = value; }
		}

		public int pulls
		{
			get { return data[(int) StorageReservationType.PULL]; }
			set { data[(int) StorageReservationType.PULL] = value; }
		}

		public bool isEmpty => storage == 0 && puts == 0 && pulls == 0;
	}
}
