namespace alviVia
{
	/// <summary>
	/// The AES key settings the zip writer AsyncZipWriter keeps across entries: f the salt, and S whether every
	/// entry shares it (and the key made from it) instead of each getting a new random one.
	/// </summary>
	internal sealed class JuM
	{
		internal byte[] f;
		internal bool shared;
		internal byte[] keys;
		internal string keyOf;

		public void S(bool value)
		{
			shared = value;
		}
	}
}
