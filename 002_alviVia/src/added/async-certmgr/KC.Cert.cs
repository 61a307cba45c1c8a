using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia {
	/// <summary>
	/// KC as the certificate manager holds keys: by name (S), RSA and DSA keys (dkh 1 and 2) as
	/// BouncyCastle parameters beside the EC ones (3, 4); E whether the private part is there, t
	/// whether it is an elliptic-curve key (not for a CryptoAPI container), P RSA, j DSA.
	/// </summary>
	internal partial class KC {
		public string Name = "";
		internal AsymmetricKeyParameter Public;
		internal AsymmetricKeyParameter Private;

		public void S(string name) {
			Name = name ?? "";
		}

		public bool E() {
			return Private != null || dkh == 3 && W.U != null || dkh == 4 && dki.dbs != null;
		}

		public bool t() {
			return dkh == 3 || dkh == 4;
		}

		public bool P() {
			return Public is RsaKeyParameters;
		}

		public bool j() {
			return Public is DsaPublicKeyParameters;
		}
	}
}
