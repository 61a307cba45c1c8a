namespace alviVia {
	/// <summary>
	/// TLS constants of the engine's own TLS session (AsyncTlsSession): the named groups by name (t) and id (H),
	/// the ServerRandom that marks a HelloRetryRequest (gJ, RFC 8446 4.1.3) and the downgrade
	/// sentinels a TLS 1.3 server puts at the end of its random when it answers with TLS 1.2 (gV)
	/// or an older version (gX).
	/// </summary>
	internal static class qM {
		public static readonly byte[] gJ = {
			0xCF, 0x21, 0xAD, 0x74, 0xE5, 0x9A, 0x61, 0x11, 0xBE, 0x1D, 0x8C, 0x02, 0x1E, 0x65, 0xB8, 0x91,
			0xC2, 0xA2, 0x11, 0x16, 0x7A, 0xBB, 0x8C, 0x5E, 0x07, 0x9E, 0x09, 0xE2, 0xC8, 0xA8, 0x33, 0x9C };
		public static readonly byte[] gV = { 0x44, 0x4F, 0x57, 0x4E, 0x47, 0x52, 0x44, 0x01 };
		public static readonly byte[] gX = { 0x44, 0x4F, 0x57, 0x4E, 0x47, 0x52, 0x44, 0x00 };

		private static readonly string[] Names = { "ecdhe_secp256r1", "ecdhe_secp384r1", "ecdhe_secp521r1", "ecdhe_x25519", "ecdhe_x448",
			"ffdhe_2048", "ffdhe_3072", "ffdhe_4096", "ffdhe_6144", "ffdhe_8192" };
		private static readonly int[] Ids = { 23, 24, 25, 29, 30, 256, 257, 258, 259, 260 };

		/// <summary>The id of a named group ("ecdhe_x25519" gives 29); 0 for an unknown name.</summary>
		public static int t(string name) {
			int i = System.Array.IndexOf(Names, (name ?? "").Trim().ToLowerInvariant());
			return i < 0 ? 0 : Ids[i];
		}

		/// <summary>The name of a group id; the number itself for an unknown id.</summary>
		public static string H(int id) {
			int i = System.Array.IndexOf(Ids, id);
			return i < 0 ? id.ToString() : Names[i];
		}
	}
}
