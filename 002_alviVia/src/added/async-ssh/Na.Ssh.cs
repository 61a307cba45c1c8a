using System.Security.Cryptography.X509Certificates;

namespace alviVia {
	/// <summary>
	/// Na members of the SSH transport: a dv from the EC key parts of a key (a), from the EdDSA ones
	/// (Y), and I, the chain check of an X.509 host key certificate (0 when it is trusted).
	/// </summary>
	internal partial class Na {
		/// <summary>An EC key as a dv: the private key when there is one (with its public point), else the public key.</summary>
		public static object a(MP privateKey, Bz publicKey) {
			dv own = privateKey as dv;
			dv other = publicKey as dv;
			if (own == null) return other;
			if (other != null && own.A == null) {
				own.A = other.A;
				own.dbq = other.dbq;
			}
			return own;
		}

		/// <summary>An EdDSA key as a dv (raw private key dbs, raw public key dbr).</summary>
		public static object Y(KS privateKey, Kh publicKey) {
			dv key = new dv();
			key.I = privateKey != null ? privateKey.I() : publicKey.I();
			if (privateKey != null) key.dbs = privateKey.dbs();
			if (publicKey != null) key.dbr = publicKey.dbr();
			return key;
		}

		/// <summary>
		/// Checks the chain of a certificate against the system's trust (extra certificates from
		/// chain); info[0] gets the chain's subjects, status[0] the problems found. 0 when trusted.
		/// </summary>
		public static uint I(No cert, Joi chain, string a, string b, int flags, string c, string d, string[] info, string[] status) {
			X509Certificate2 certificate = cert.X509();
			if (certificate == null) {
				status[0] = "No certificate.";
				return 1;
			}
			X509Chain builder = new X509Chain();
			builder.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			foreach (object extra in chain) {
				No other = extra as No;
				if (other != null && other.X509() != null) builder.ChainPolicy.ExtraStore.Add(other.X509());
			}
			bool trusted = builder.Build(certificate);
			string subjects = "", problems = "";
			foreach (X509ChainElement element in builder.ChainElements) subjects += (subjects.Length > 0 ? "\r\n" : "") + element.Certificate.Subject;
			foreach (X509ChainStatus s in builder.ChainStatus) problems += (problems.Length > 0 ? " " : "") + s.StatusInformation.Trim();
			info[0] = subjects;
			status[0] = problems;
			return trusted ? 0u : (uint)(builder.ChainStatus.Length > 0 ? (int)builder.ChainStatus[0].Status : 1);
		}
	}
}
