namespace alviVia
{
	/// <summary>One file of the zip component AsyncZipEngine: its compression level, AES salt and data hash as the Files.* settings set and read them.</summary>
	internal sealed class JfB : Juf
	{
		public void D(int value)
		{
			level = value;
		}

		public void OW(byte[] value)
		{
			salt = value;
		}

		public string OB()
		{
			return hash;
		}
	}
}
