using System;
using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// The SSH algorithm names of the async engine (AsyncSshTransport, AsyncSshClient, AsyncSftpSession): the key exchange methods by name
	/// (mlt group1, U/mlx group14-sha1, A/O group14-sha256, mlu/mlw group16-sha512, p group18-sha512,
	/// mlv/f/mly group exchange, J and x the GSS forms of the curve exchanges), the engine's default
	/// lists (mlz key exchange, mme host keys, mmb ciphers, mmd MACs, mmc compression, mmf public key
	/// signatures), which of them a name belongs to (n curve exchange, M GSS over a curve, g GSS, F
	/// group exchange), the setters' filters that keep the names the engine supports (k, V, t, D, a,
	/// C), the Diffie-Hellman groups it offers by size (mmg, mmh) and the GSS-API mechanisms (L, i).
	/// e is the SFTP path separator.
	/// </summary>
	internal static class JCi {
		public static readonly string mlt = "diffie-hellman-group1-sha1";
		public static readonly string U = "diffie-hellman-group14-sha1";
		public static readonly string mlx = "gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==";
		public static readonly string A = "diffie-hellman-group14-sha256";
		public static readonly string O = "gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==";
		public static readonly string mlu = "diffie-hellman-group16-sha512";
		public static readonly string mlw = "gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==";
		public static readonly string p = "diffie-hellman-group18-sha512";
		public static readonly string mlv = "diffie-hellman-group-exchange-sha1";
		public static readonly string f = "diffie-hellman-group-exchange-sha256";
		public static readonly string mly = "gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==";
		public static readonly string J = "gss-nistp256-sha256-toWM5Slw5Ew8Mqkay+al2g==";
		public static readonly string x = "gss-curve25519-sha256-toWM5Slw5Ew8Mqkay+al2g==";
		public static readonly string e = "/";

		/// <summary>Key exchange methods, in the order offered.</summary>
		public static readonly string[] mlz = { "curve25519-sha256", "curve25519-sha256@libssh.org", "ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521", f, mlu, p, A, mlv, U };
		/// <summary>Server host key algorithms.</summary>
		public static readonly string[] mme = { "ssh-ed25519", "ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "rsa-sha2-512", "rsa-sha2-256", "ssh-rsa", "ssh-dss" };
		/// <summary>Ciphers (the CTR and CBC ones on .NET's AES and triple DES, GCM and ChaCha20-Poly1305 through JCg).</summary>
		public static readonly string[] mmb = { "aes256-ctr", "aes192-ctr", "aes128-ctr", "aes256-gcm@openssh.com", "aes128-gcm@openssh.com", "chacha20-poly1305@openssh.com", "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-ctr", "3des-cbc" };
		/// <summary>MACs.</summary>
		public static readonly string[] mmd = { "hmac-sha2-256-etm@openssh.com", "hmac-sha2-512-etm@openssh.com", "hmac-sha2-256", "hmac-sha2-512", "hmac-sha1-etm@openssh.com", "hmac-sha1", "hmac-sha1-96", "hmac-md5" };
		/// <summary>Compression.</summary>
		public static readonly string[] mmc = { "none", "zlib@openssh.com", "zlib" };
		/// <summary>Public key signature algorithms for public key authentication.</summary>
		public static readonly string[] mmf = { "ssh-ed25519", "ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "rsa-sha2-256", "rsa-sha2-512", "ssh-rsa", "ssh-dss" };

		/// <summary>The Diffie-Hellman group sizes in bits, and their primes (hex).</summary>
		public static readonly int[] mmg = { 1024, 2048, 4096, 8192 };
		public static readonly string[] mmh = {
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF"
		};

		private static readonly string[] Kex = { mlt, U, mlx, A, O, mlu, mlw, p, mlv, f, mly };

		/// <summary>Whether a key exchange method is a curve exchange (ECDH or curve25519; not GSS).</summary>
		public static bool n(string name) {
			return name != null && (name.StartsWith("ecdh-sha2-", StringComparison.Ordinal) || name.StartsWith("curve25519-sha256", StringComparison.Ordinal));
		}

		/// <summary>Whether a key exchange method is GSS-API over a curve exchange.</summary>
		public static bool M(string name) {
			return name != null && (name.StartsWith("gss-nistp", StringComparison.Ordinal) || name.StartsWith("gss-curve25519", StringComparison.Ordinal));
		}

		/// <summary>Whether a key exchange method is a GSS-API one.</summary>
		public static bool g(string name) {
			return name != null && name.StartsWith("gss-", StringComparison.Ordinal);
		}

		/// <summary>Whether a key exchange method is a Diffie-Hellman group exchange (not GSS).</summary>
		public static bool F(string name) {
			return name == mlv || name == f;
		}

		/// <summary>The key exchange methods of a list the engine supports.</summary>
		public static string[] k(string[] values) {
			return Keep(values, delegate(string name) { return Array.IndexOf(Kex, name) >= 0 || n(name) || g(name); });
		}

		/// <summary>The server host key algorithms of a list the engine supports.</summary>
		public static string[] V(string[] values) {
			return Keep(values, delegate(string name) {
				return Array.IndexOf(mme, name) >= 0 || name == "ssh-rsa-cert-v01@openssh.com" || name == "x509v3-sign-rsa" || name == "x509v3-sign-dss"
					|| name.StartsWith("ecdsa-sha2-", StringComparison.Ordinal) || name == "ssh-ed25519" || name == "ssh-ed448";
			});
		}

		/// <summary>The ciphers of a list the engine supports.</summary>
		public static string[] t(string[] values) {
			return Keep(values, delegate(string name) { return Array.IndexOf(mmb, name) >= 0; });
		}

		/// <summary>The MACs of a list the engine supports.</summary>
		public static string[] D(string[] values) {
			return Keep(values, delegate(string name) { return Array.IndexOf(mmd, name) >= 0 || name.StartsWith("hmac-", StringComparison.Ordinal); });
		}

		/// <summary>The compression methods of a list the engine supports.</summary>
		public static string[] a(string[] values) {
			return Keep(values, delegate(string name) { return Array.IndexOf(mmc, name) >= 0; });
		}

		/// <summary>The public key signature algorithms of a list the engine supports.</summary>
		public static string[] C(string[] values) {
			return V(values);
		}

		private static string[] Keep(string[] values, Predicate<string> supported) {
			List<string> kept = new List<string>();
			foreach (string value in values ?? new string[0]) {
				string name = value.Trim();
				if (name.Length > 0 && supported(name) && !kept.Contains(name)) kept.Add(name);
			}
			return kept.ToArray();
		}

		/// <summary>PreferredDHGroupBits: at least 1024 and at most 8192 bits.</summary>
		public static int z(int bits) {
			return Math.Max(1024, Math.Min(8192, bits));
		}

		/// <summary>MaxDHGroupBits: at least 1024 and at most 8192 bits.</summary>
		public static int Or(int bits) {
			return Math.Max(1024, Math.Min(8192, bits));
		}

		/// <summary>The GSS-API mechanism OIDs of the mechanisms setting (bit 1 SPNEGO, otherwise Kerberos).</summary>
		public static string[] L(int mechanisms) {
			if ((mechanisms & 1) != 0) return new string[] { "1.2.840.113554.1.2.2", "1.3.6.1.5.5.2" };
			return new string[] { "1.2.840.113554.1.2.2" };
		}

		/// <summary>The GSS-API mechanism a server's OID (DER) names: "Kerberos" or "Negotiate".</summary>
		public static string i(byte[] oid) {
			string id = Org.BouncyCastle.Asn1.DerObjectIdentifier.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(oid)).Id;
			return id == "1.3.6.1.5.5.2" ? "Negotiate" : "Kerberos";
		}
	}
}
