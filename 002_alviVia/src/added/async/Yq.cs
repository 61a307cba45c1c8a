namespace alviVia
{
	/// <summary>The CRC-32 checksum (IEEE 802.3, as zip entries and yEnc parts carry it).</summary>
	internal sealed class Yq
	{
		internal static readonly uint[] table = MakeTable();
		private uint crc = 0xFFFFFFFF;

		private static uint[] MakeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		/// <summary>Adds count bytes of the buffer from offset.</summary>
		public void cW(byte[] buffer, int offset, int count)
		{
			uint c = crc;
			for (int i = offset; i < offset + count; i++) c = table[(c ^ buffer[i]) & 0xFF] ^ (c >> 8);
			crc = c;
		}

		/// <summary>The checksum of the bytes added so far.</summary>
		public long IA()
		{
			return crc ^ 0xFFFFFFFF;
		}

		/// <summary>Starts over.</summary>
		public void S()
		{
			crc = 0xFFFFFFFF;
		}
	}
}
