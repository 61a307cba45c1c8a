using System;
using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// A TLS cipher suite the engine's own TLS session (AsyncTlsSession) speaks: TLS 1.3 suites and TLS 1.2
	/// suites with RSA or ECDHE key exchange, all with an AEAD cipher (AES-GCM or ChaCha20-Poly1305).
	/// a picks the server's suite from the client's list; Y names a suite id.
	/// </summary>
	internal sealed class qB {
		/// <summary>Key exchange: 0 anonymous, 1 RSA key transport, 2 ECDHE with an RSA certificate, 3 ECDHE with an ECDSA/EdDSA certificate, 4 TLS 1.3.</summary>
		public readonly int Exchange;
		public readonly int Id;
		public readonly string Name;
		/// <summary>Cipher: 1 AES-GCM, 2 ChaCha20-Poly1305.</summary>
		public readonly int Cipher;
		public readonly int KeyLength;
		/// <summary>The hash of the PRF / HKDF: "SHA256" or "SHA384".</summary>
		public readonly string Hash;

		private qB(int id, string name, int exchange, int cipher, int keyLength, string hash) {
			Id = id;
			Name = name;
			Exchange = exchange;
			Cipher = cipher;
			KeyLength = keyLength;
			Hash = hash;
		}

		/// <summary>Every suite, in the engine's order of preference.</summary>
		public static readonly qB[] All = {
			new qB(0x1301, "TLS_AES_128_GCM_SHA256", 4, 1, 16, "SHA256"),
			new qB(0x1302, "TLS_AES_256_GCM_SHA384", 4, 1, 32, "SHA384"),
			new qB(0x1303, "TLS_CHACHA20_POLY1305_SHA256", 4, 2, 32, "SHA256"),
			new qB(0xC02B, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 3, 1, 16, "SHA256"),
			new qB(0xC02C, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 3, 1, 32, "SHA384"),
			new qB(0xCCA9, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256", 3, 2, 32, "SHA256"),
			new qB(0xC02F, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 2, 1, 16, "SHA256"),
			new qB(0xC030, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 2, 1, 32, "SHA384"),
			new qB(0xCCA8, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256", 2, 2, 32, "SHA256"),
			new qB(0x009C, "TLS_RSA_WITH_AES_128_GCM_SHA256", 1, 1, 16, "SHA256"),
			new qB(0x009D, "TLS_RSA_WITH_AES_256_GCM_SHA384", 1, 1, 32, "SHA384"),
		};

		public bool Tls13 {
			get { return Exchange == 4; }
		}

		public int HashLength {
			get { return Hash == "SHA384" ? 48 : 32; }
		}

		/// <summary>The suite with the id, or null.</summary>
		public static qB Find(int id) {
			foreach (qB suite in All) if (suite.Id == (id & 0xFFFF) && (id & 0xFF0000) == 0) return suite;
			return null;
		}

		/// <summary>The suite with the name (as in All, case ignored), or null.</summary>
		public static qB Find(string name) {
			foreach (qB suite in All) if (string.Equals(suite.Name, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return suite;
			return null;
		}

		/// <summary>The name of a suite id; unknown ids as hex.</summary>
		public static string Y(int id) {
			qB suite = Find(id & 0xFFFF);
			return suite != null ? suite.Name : "0x" + (id & 0xFFFF).ToString("X4");
		}

		/// <summary>Whether the suite authenticates no server (anonymous key exchange).</summary>
		public bool wR() {
			return Exchange == 0;
		}

		/// <summary>
		/// The server's choice among the client's suites (offered; SSL2 cipher specs of 3 bytes name
		/// a TLS suite as 0x00XXYY): one that is enabled (null: all), belongs to the version, fits
		/// the certificate's key (none: anonymous suites only), needs no curve when the client shares
		/// none (noCurve), is the resumed session's suite (TLS 1.3: has its hash), and is no anonymous
		/// suite when the client's certificate is asked for. The client's order decides unless
		/// serverOrder. Null when none fits.
		/// </summary>
		public static qB a(int[] offered, No certificate, qN session, int[] enabled, bool clientAuth, bool serverOrder, bool noCurve, short version) {
			int key = certificate == null ? 0 : certificate.oY();
			List<qB> fits = new List<qB>();
			foreach (int id in offered) {
				qB suite = Find(id);
				if (suite == null || fits.Contains(suite)) continue;
				if (enabled != null && Array.IndexOf(enabled, suite.Id) < 0) continue;
				if (suite.Tls13 != (version == 772)) continue;
				if (clientAuth && suite.wR()) continue;
				if (noCurve && (suite.Exchange == 2 || suite.Exchange == 3)) continue;
				if (session != null && (suite.Tls13 ? suite.Hash != session.Suite.Hash : suite.Id != session.Suite.Id)) continue;
				bool keyFits;
				switch (suite.Exchange) {
				case 0: keyFits = true; break;
				case 1: case 2: keyFits = key == 1; break;
				case 3: keyFits = key == 3 || key == 4; break;
				default: keyFits = key == 1 || key == 3 || key == 4; break;
				}
				if (keyFits) fits.Add(suite);
			}
			if (fits.Count == 0) return null;
			if (!serverOrder) return fits[0];
			foreach (qB suite in All) if (fits.Contains(suite)) return suite;
			return null;
		}

		public override string ToString() {
			return Name;
		}
	}
}
