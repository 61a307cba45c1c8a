namespace alviVia
{
	/// <summary>The CRC-32 of bzip2 blocks (polynomial 0x04C11DB7, most significant bit first).</summary>
	internal sealed class erM
	{
		private static readonly int[] Table = MakeTable();
		private int value = -1;

		private static int[] MakeTable()
		{
			int[] table = new int[256];
			for (int n = 0; n < 256; n++)
			{
				int c = n << 24;
				for (int k = 0; k < 8; k++) c = (c & unchecked((int)0x80000000)) != 0 ? (c << 1) ^ 0x04C11DB7 : c << 1;
				table[n] = c;
			}
			return table;
		}

		/// <summary>Starts a new block.</summary>
		public void R()
		{
			value = -1;
		}

		/// <summary>Adds one byte.</summary>
		public void E(int b)
		{
			value = (value << 8) ^ Table[((value >> 24) ^ b) & 0xFF];
		}

		/// <summary>The CRC of the bytes added since R.</summary>
		public int i()
		{
			return ~value;
		}
	}
}
