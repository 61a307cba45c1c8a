namespace alviVia
{
	/// <summary>
	/// The events of the sync AS4 message (BxM) its owner takes (twin of the async Jgh): a log line,
	/// the signer's and a recipient's certificate info, and a username token to accept.
	/// </summary>
	internal interface Bif
	{
		void Iy(string level, string message);
		void WU(string issuer, string serialNumber, string keyIdentifier, byte[] certificate);
		void Wv(string issuer, string serialNumber, string keyIdentifier, string algorithm);
		void Wd(string user, string[] passwords, string passwordType, bool[] accept);
	}
}
