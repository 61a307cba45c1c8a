using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>
	/// No as an SSH key: a key with no certificate around it, from an SSH public key (store types
	/// 10 blob and 13 file: the blob, or "type base64 comment" text) or from a PEM private key
	/// (PKCS#1, PKCS#8 or the OpenSSH format, unencrypted or PEM-encrypted with the store password)
	/// when the PEM data holds no certificate. oj and oL give the public and private key as the SSH
	/// transport reads them (BL / BN for RSA, BY for DSA, dv for ECDSA, Kh / KS for EdDSA), oA tells a
	/// bare key from a certificate, wc the fingerprint of the key's SSH encoding (MD5 as colon hex,
	/// SHA1 and SHA256 as "SHA256:" and unpadded base64). Parsing is handed on to BouncyCastle.
	/// </summary>
	internal partial class No {
		private AsymmetricKeyParameter barePublic;
		private AsymmetricKeyParameter barePrivate;
		private bool empty;

		/// <summary>An empty certificate (none loaded yet).</summary>
		public No() {
			storeType = 99;
			empty = true;
		}

		/// <summary>The private key of a bare key (null when there is none).</summary>
		internal AsymmetricKeyParameter Bare() {
			return barePrivate;
		}

		/// <summary>An SSH public key: the blob, or "type base64 comment" text.</summary>
		private void LoadSshPublic(byte[] data) {
			string text = JqY.UQ(data).Trim();
			byte[] blob = data;
			if (text.StartsWith("ssh-", StringComparison.Ordinal) || text.StartsWith("ecdsa-", StringComparison.Ordinal)) {
				string[] parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2) throw new Jqo(280, "Invalid SSH public key.");
				blob = Convert.FromBase64String(parts[1]);
			} else if (text.StartsWith("---- BEGIN SSH2 PUBLIC KEY", StringComparison.Ordinal)) {
				StringBuilder body = new StringBuilder();
				foreach (string line in text.Split('\n')) {
					string l = line.Trim();
					if (l.Length == 0 || l.StartsWith("----", StringComparison.Ordinal) || l.IndexOf(':') >= 0) continue;
					body.Append(l);
				}
				blob = Convert.FromBase64String(body.ToString());
			}
			try {
				barePublic = OpenSshPublicKeyUtilities.ParsePublicKey(blob);
			} catch (Exception e) {
				throw new Jqo(e, 280, "Invalid SSH public key: " + e.Message);
			}
			privateKey = false;
			all = new System.Security.Cryptography.X509Certificates.X509Certificate2[0];
		}

		/// <summary>The store's data: the file's content for the file types, else the blob.</summary>
		private byte[] StoreBytes() {
			switch (storeType) {
				case 2: case 6: case 8: case 11:
					return ReadFile();
				case 99:
					string path = JqY.UQ(store);
					return store.Length < 1024 && IsFile(path) ? File.ReadAllBytes(path) : store;
				default:
					return store;
			}
		}

		/// <summary>A PEM private key with no certificate; false when the data holds none.</summary>
		private bool LoadPemKey(byte[] data) {
			string text = JqY.UQ(data);
			if (text.IndexOf("PRIVATE KEY-----", StringComparison.Ordinal) < 0) return false;
			AsymmetricKeyParameter key = null;
			try {
				int at = text.IndexOf("-----BEGIN OPENSSH PRIVATE KEY-----", StringComparison.Ordinal);
				if (at >= 0) {
					int start = at + 35, end = text.IndexOf("-----END OPENSSH PRIVATE KEY-----", start, StringComparison.Ordinal);
					key = OpenSshPrivateKeyUtilities.ParsePrivateKeyBlob(Convert.FromBase64String(text.Substring(start, end - start).Replace("\r", "").Replace("\n", "").Trim()));
				} else {
					PemReader reader = new PemReader(new StringReader(text), new Nv.Secret(password));
					object item;
					while (key == null && (item = reader.ReadObject()) != null) {
						AsymmetricCipherKeyPair pair = item as AsymmetricCipherKeyPair;
						if (pair != null) key = pair.Private;
						else if (item is AsymmetricKeyParameter && ((AsymmetricKeyParameter)item).IsPrivate) key = (AsymmetricKeyParameter)item;
					}
				}
			} catch (Exception e) {
				throw new Jqo(e, 280, "Could not load the private key: " + e.Message);
			}
			if (key == null) return false;
			barePrivate = key;
			barePublic = Nv.PublicOf(key);
			privateKey = true;
			all = new System.Security.Cryptography.X509Certificates.X509Certificate2[0];
			return true;
		}

		private static int BareType(AsymmetricKeyParameter key) {
			if (key is RsaKeyParameters) return 1;
			if (key is DsaKeyParameters) return 2;
			if (key is ECKeyParameters) return 3;
			if (key is Ed25519PublicKeyParameters || key is Ed448PublicKeyParameters) return 4;
			return 0;
		}

		/// <summary>The public key as BouncyCastle holds it: the bare key, the certificate's, or an XML key's.</summary>
		private AsymmetricKeyParameter PublicParameters() {
			if (Cert() != null) return new X509CertificateParser().ReadCertificate(cert.RawData).GetPublicKey();
			if (barePublic != null) return barePublic;
			RSA rsa = xmlKey as RSA;
			if (rsa != null) return DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false));
			DSA dsa = xmlKey as DSA;
			if (dsa != null) return DotNetUtilities.GetDsaPublicKey(dsa);
			return null;
		}

		/// <summary>Whether the key is a bare key (no X.509 certificate around it).</summary>
		public bool oA() {
			return Cert() == null;
		}

		/// <summary>The public key (BL, BY, dv or Kh); null when there is none.</summary>
		public Bw oj() {
			return PublicKey(PublicParameters());
		}

		private static Bw PublicKey(AsymmetricKeyParameter key) {
			RsaKeyParameters rsa = key as RsaKeyParameters;
			if (rsa != null) return new BL(Big(rsa.Modulus), Big(rsa.Exponent));
			DsaPublicKeyParameters dsa = key as DsaPublicKeyParameters;
			if (dsa != null) return new BY(Big(dsa.Parameters.P), Big(dsa.Parameters.Q), Big(dsa.Parameters.G), Big(dsa.Y), null);
			ECPublicKeyParameters ec = key as ECPublicKeyParameters;
			if (ec != null) {
				dv point = new dv();
				point.I = Curve(ec.Parameters);
				Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
				int size = point.C();
				point.A = dv.X(q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), size);
				point.dbq = dv.X(q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), size);
				return point;
			}
			Ed25519PublicKeyParameters ed = key as Ed25519PublicKeyParameters;
			if (ed != null) return new Kh(3, ed.GetEncoded());
			Ed448PublicKeyParameters ed448 = key as Ed448PublicKeyParameters;
			if (ed448 != null) return new Kh(4, ed448.GetEncoded());
			return null;
		}

		private static int Curve(ECDomainParameters domain) {
			switch (domain.Curve.FieldSize) {
				case 256: return 0;
				case 384: return 1;
				case 521: return 2;
				default: throw new Jqo(280, "Unsupported EC curve.");
			}
		}

		private static L Big(BigInteger value) {
			return new L(1, value.ToByteArrayUnsigned());
		}

		/// <summary>The private key (BN, BY, dv or KS); throws when the store holds none.</summary>
		public Bd oL() {
			AsymmetricKeyParameter key = barePrivate;
			if (key == null && Cert() != null && cert.HasPrivateKey) {
				RSA rsa = cert.PrivateKey as RSA;
				if (rsa != null) key = DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;
			}
			if (key == null && Cert() != null) {
				switch (oY()) {
					case 1:
						RSAParameters parameters = (RSAParameters)Na.R(this);
						key = DotNetUtilities.GetRsaKeyPair(parameters).Private;
						break;
					case 3:
					case 4:
						return (Bd)Na.j(this);
				}
			}
			if (key == null && xmlKey != null && privateKey) {
				RSA rsa = xmlKey as RSA;
				if (rsa != null) key = DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;
				DSA dsa = xmlKey as DSA;
				if (dsa != null) key = DotNetUtilities.GetDsaKeyPair(dsa).Private;
			}
			if (key == null) throw new Jqo(121, "No private key found.");
			RsaPrivateCrtKeyParameters crt = key as RsaPrivateCrtKeyParameters;
			if (crt != null) return new BN(Big(crt.Modulus), Big(crt.PublicExponent), Big(crt.Exponent), Big(crt.P), Big(crt.Q), Big(crt.DP), Big(crt.DQ), Big(crt.QInv));
			RsaKeyParameters plain = key as RsaKeyParameters;
			if (plain != null) return new Bi(Big(plain.Modulus), Big(plain.Exponent));
			DsaPrivateKeyParameters dsaKey = key as DsaPrivateKeyParameters;
			if (dsaKey != null) {
				DsaParameters d = dsaKey.Parameters;
				return new BY(Big(d.P), Big(d.Q), Big(d.G), Big(d.G.ModPow(dsaKey.X, d.P)), Big(dsaKey.X));
			}
			ECPrivateKeyParameters ec = key as ECPrivateKeyParameters;
			if (ec != null) {
				dv own = (dv)PublicKey(Nv.PublicOf(ec));
				own.U = dv.X(ec.D.ToByteArrayUnsigned(), own.C());
				return own;
			}
			Ed25519PrivateKeyParameters ed = key as Ed25519PrivateKeyParameters;
			if (ed != null) return new KS(3, ed.GetEncoded());
			Ed448PrivateKeyParameters ed448 = key as Ed448PrivateKeyParameters;
			if (ed448 != null) return new KS(4, ed448.GetEncoded());
			throw new Jqo(121, "Unsupported private key type.");
		}

		/// <summary>The fingerprint of the key's SSH encoding: MD5 as colon-separated hex, else "SHA256:" (or "SHA1:") and unpadded base64.</summary>
		public string wc(string hashName) {
			AsymmetricKeyParameter key = PublicParameters();
			if (key == null) return "";
			byte[] blob = OpenSshPublicKeyUtilities.EncodePublicKey(key);
			string name = (hashName ?? "SHA256").Replace("-", "").ToUpperInvariant();
			if (name == "MD5") {
				byte[] md5 = MD5.Create().ComputeHash(blob);
				StringBuilder hex = new StringBuilder();
				foreach (byte b in md5) hex.Append(hex.Length > 0 ? ":" : "").Append(b.ToString("x2"));
				return hex.ToString();
			}
			HashAlgorithm hash = dL.F(name);
			return name + ":" + Convert.ToBase64String(hash.ComputeHash(blob)).TrimEnd('=');
		}
	}
}
