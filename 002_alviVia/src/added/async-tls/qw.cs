namespace alviVia {
	/// <summary>
	/// What a TLS 1.3 server answers in its EncryptedExtensions (AsyncTlsSession.Mv): the client's hello
	/// parameters that need an answer (the server name it asked for). j tells a TLS 1.3 version
	/// (0x0304, or a draft 0x7Fxx).
	/// </summary>
	internal sealed class qw {
		public readonly string ServerName;

		public qw(string serverName) {
			ServerName = serverName ?? "";
		}

		public static bool j(int version) {
			version &= 0xFFFF;
			return version == 0x0304 || (version & 0xFF00) == 0x7F00;
		}
	}
}
