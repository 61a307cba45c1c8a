using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>
	/// dL members of the SSH transport: signing and verifying with a key as AsyncSshTransport.g gives it (boxed
	/// RSAParameters or DSAParameters, or a dv; hash by name, none for EdDSA), the mpint form of a
	/// signature value (rp, rS), the FIPS provider's cipher and MAC (F, G), and the key agreement of
	/// the curve key exchanges: an ECDH key (t("ecdh")) gets its curve (j), its key pair as a dv (M)
	/// and the shared secret with the other end's key (UI). Handed on to the served BouncyCastle.
	/// </summary>
	internal static partial class dL {
		/// <summary>The key holder that t("ecdh") gives: a dv made on the curve j sets.</summary>
		private sealed class Ecdh : AsymmetricAlgorithm {
			public dv Key;
		}

		/// <summary>Sets the curve of an ECDH key (dv codes: 0-2 P-256/384/521, 5 Curve25519) and makes its key pair.</summary>
		public static void j(AsymmetricAlgorithm key, int curve) {
			Ecdh holder = key as Ecdh;
			if (holder == null) throw new CryptographicException("Not an ECDH key.");
			holder.Key = xe.a(curve);
		}

		/// <summary>The key pair of an ECDH key as a dv (with the private part when includePrivate).</summary>
		public static object M(AsymmetricAlgorithm key, bool includePrivate) {
			Ecdh holder = key as Ecdh;
			if (holder == null || holder.Key == null) throw new CryptographicException("The ECDH key has no curve.");
			dv result = new dv();
			result.E(holder.Key, includePrivate);
			return result;
		}

		/// <summary>The shared secret of an own key and the other end's public key (x coordinate, or the raw X25519 result).</summary>
		public static byte[] UI(dv own, dv other) {
			if (own.I == 5) {
				byte[] secret = new byte[32];
				new X25519PrivateKeyParameters(own.dbs, 0).GenerateSecret(new X25519PublicKeyParameters(other.dbr, 0), secret, 0);
				return secret;
			}
			ECDomainParameters domain = own.Domain();
			ECDHBasicAgreement agreement = new ECDHBasicAgreement();
			agreement.Init(new ECPrivateKeyParameters(new BigInteger(1, own.U), domain));
			BigInteger z = agreement.CalculateAgreement(new ECPublicKeyParameters(other.Q(), domain));
			return dv.X(z.ToByteArrayUnsigned(), own.C());
		}

		/// <summary>A signature value in SSH's mpint form: leading zeros dropped, a zero put in front of a high bit.</summary>
		public static byte[] rp(byte[] value) {
			return new BigInteger(1, value).ToByteArray();
		}

		/// <summary>As rp.</summary>
		public static byte[] rS(byte[] value) {
			return rp(value);
		}

		/// <summary>The FIPS provider's cipher.</summary>
		public static SymmetricAlgorithm F(string algorithm, int provider) {
			return n(algorithm);
		}

		/// <summary>The FIPS provider's MAC.</summary>
		public static KeyedHashAlgorithm G(string algorithm, bool fips) {
			return q(algorithm);
		}

		private static IDigest Digest(string hashName) {
			return DigestUtilities.GetDigest((hashName ?? "SHA1").Replace("-", "").ToUpperInvariant());
		}

		/// <summary>Signs data with a private key: PKCS#1 v1.5 for RSA, r||s for DSA and ECDSA (each a coordinate wide), the raw signature for EdDSA.</summary>
		public static byte[] p(object key, byte[] data, string hashName) {
			if (key is RSAParameters) {
				RsaDigestSigner signer = new RsaDigestSigner(Digest(hashName));
				signer.Init(true, DotNetUtilities.GetRsaKeyPair((RSAParameters)key).Private);
				signer.BlockUpdate(data, 0, data.Length);
				return signer.GenerateSignature();
			}
			dv ec = key as dv;
			if (ec != null && (ec.I == 3 || ec.I == 4)) {
				ISigner signer = ec.I == 3 ? (ISigner)new Ed25519Signer() : new Ed448Signer(new byte[0]);
				signer.Init(true, ec.I == 3 ? (ICipherParameters)new Ed25519PrivateKeyParameters(ec.dbs, 0) : new Ed448PrivateKeyParameters(ec.dbs, 0));
				signer.BlockUpdate(data, 0, data.Length);
				return signer.GenerateSignature();
			}
			IDsa dsa;
			ICipherParameters parameters;
			int width;
			if (ec != null) {
				dsa = new ECDsaSigner();
				parameters = new ECPrivateKeyParameters(new BigInteger(1, ec.U), ec.Domain());
				width = ec.C();
			} else if (key is DSAParameters) {
				DSAParameters d = (DSAParameters)key;
				dsa = new DsaSigner();
				parameters = new DsaPrivateKeyParameters(new BigInteger(1, d.X), new DsaParameters(new BigInteger(1, d.P), new BigInteger(1, d.Q), new BigInteger(1, d.G)));
				width = d.Q.Length;
			} else {
				throw new CryptographicException("Unsupported key for signing.");
			}
			IDigest digest = Digest(hashName);
			byte[] hash = new byte[digest.GetDigestSize()];
			digest.BlockUpdate(data, 0, data.Length);
			digest.DoFinal(hash, 0);
			dsa.Init(true, new ParametersWithRandom(parameters, new SecureRandom()));
			BigInteger[] rs = dsa.GenerateSignature(hash);
			byte[] signature = new byte[width * 2];
			Buffer.BlockCopy(dv.X(rs[0].ToByteArrayUnsigned(), width), 0, signature, 0, width);
			Buffer.BlockCopy(dv.X(rs[1].ToByteArrayUnsigned(), width), 0, signature, width, width);
			return signature;
		}

		/// <summary>Checks a signature over data with a public key (forms as p makes them).</summary>
		public static bool p(object key, byte[] signature, byte[] data, string hashName) {
			try {
				if (key is RSAParameters) {
					RSAParameters r = (RSAParameters)key;
					RsaDigestSigner signer = new RsaDigestSigner(Digest(hashName));
					signer.Init(false, new RsaKeyParameters(false, new BigInteger(1, r.Modulus), new BigInteger(1, r.Exponent)));
					signer.BlockUpdate(data, 0, data.Length);
					return signer.VerifySignature(signature);
				}
				dv ec = key as dv;
				if (ec != null && (ec.I == 3 || ec.I == 4)) {
					ISigner signer = ec.I == 3 ? (ISigner)new Ed25519Signer() : new Ed448Signer(new byte[0]);
					signer.Init(false, ec.I == 3 ? (ICipherParameters)new Ed25519PublicKeyParameters(ec.dbr, 0) : new Ed448PublicKeyParameters(ec.dbr, 0));
					signer.BlockUpdate(data, 0, data.Length);
					return signer.VerifySignature(signature);
				}
				IDsa dsa;
				ICipherParameters parameters;
				if (ec != null) {
					dsa = new ECDsaSigner();
					parameters = new ECPublicKeyParameters(ec.Q(), ec.Domain());
				} else if (key is DSAParameters) {
					DSAParameters d = (DSAParameters)key;
					dsa = new DsaSigner();
					parameters = new DsaPublicKeyParameters(new BigInteger(1, d.Y), new DsaParameters(new BigInteger(1, d.P), new BigInteger(1, d.Q), new BigInteger(1, d.G)));
				} else {
					return false;
				}
				int half = signature.Length / 2;
				IDigest digest = Digest(hashName);
				byte[] hash = new byte[digest.GetDigestSize()];
				digest.BlockUpdate(data, 0, data.Length);
				digest.DoFinal(hash, 0);
				dsa.Init(false, parameters);
				return dsa.VerifySignature(hash, new BigInteger(1, JqY.S(signature, 0, half)), new BigInteger(1, JqY.S(signature, half, half)));
			} catch (Exception e) when (!(e is Jqo)) {
				return false;
			}
		}
	}
}
