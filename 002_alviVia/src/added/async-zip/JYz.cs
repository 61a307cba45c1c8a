namespace alviVia
{
	/// <summary>
	/// The three keys of traditional zip encryption, set up from a password: o gives the next byte
	/// of the key stream, j moves the keys on with a plain byte (so encrypting c = p ^ o(), then
	/// j(p); decrypting p = c ^ o(), then j(p)).
	/// </summary>
	internal sealed class JYz
	{
		private static readonly uint[] Crc = Yq.table;
		private uint key0 = 0x12345678, key1 = 0x23456789, key2 = 0x34567890;

		public JYz(byte[] password)
		{
			foreach (byte b in password) j(b);
		}

		public byte o()
		{
			uint temp = (key2 | 2) & 0xFFFF;
			return (byte)((temp * (temp ^ 1)) >> 8);
		}

		public void j(byte plain)
		{
			key0 = Crc[(key0 ^ plain) & 0xFF] ^ (key0 >> 8);
			key1 = (key1 + (key0 & 0xFF)) * 134775813 + 1;
			key2 = Crc[(key2 ^ (key1 >> 24)) & 0xFF] ^ (key2 >> 8);
		}
	}
}
