namespace BelnoTor
{
	/// <summary>
	/// A fixed number of flag bits for every tile, packed into words. The map reaches one tile
	/// past each edge of the world, so neighbour lookups at the border stay inside it.
	/// </summary>
	public class NBitDataMap
	{
		private readonly int _bits;
		private readonly int _width;

		public uint[] data;

		public NBitDataMap(int bits)
		{
			_bits = bits;
			_width = World.Size + 2;
			data = new uint[(_width * _width * bits + 31) / 32];
		}

		public bool Get(int x, int y, int bit)
		{
			int index = GetBitIndex(x, y, bit);
			return (data[index >> 5] & (1u << (index & 31))) != 0;
		}

		public void Set(int x, int y, int bit, bool value)
		{
			int index = GetBitIndex(x, y, bit);
			if (value)
			{
				data[index >> 5] |= 1u << (index & 31);
			}
			else
			{
				data[index >> 5] &= ~(1u << (index & 31));
			}
		}

		public bool Get(int tile, int bit = 0)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			return Get(x, y, bit);
		}

		public void Set(int tile, int bit, bool value)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			Set(x, y, bit, value);
		}

		private int GetBitIndex(int x, int y, int bit)
		{
			return ((y + 1) * _width + x + 1) * _bits + bit;
		}
	}
}
