using System;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace alviVia {
	/// <summary>
	/// One key exchange of a TLS session in a named group (ids as qM): a fresh key pair whose public
	/// share goes to the peer (Share), and the secret agreed with the peer's share (Kh, then Secret).
	/// The work is BouncyCastle's: X25519/X448, ECDH on the NIST curves (uncompressed points), and
	/// the RFC 7919 finite-field groups (shares and secret padded to the prime's length).
	/// </summary>
	internal sealed class qd {
		private static readonly SecureRandom Random = new SecureRandom();
		private readonly int group;
		private AsymmetricKeyParameter own;
		private byte[] share;
		private byte[] secret;

		public qd(int group) {
			this.group = group;
			switch (group) {
			case 29: {
				X25519PrivateKeyParameters key = new X25519PrivateKeyParameters(Random);
				own = key;
				share = key.GeneratePublicKey().GetEncoded();
				break;
			}
			case 30: {
				X448PrivateKeyParameters key = new X448PrivateKeyParameters(Random);
				own = key;
				share = key.GeneratePublicKey().GetEncoded();
				break;
			}
			case 23: case 24: case 25: {
				ECDomainParameters domain = Curve(group);
				ECKeyPairGenerator generator = new ECKeyPairGenerator();
				generator.Init(new ECKeyGenerationParameters(domain, Random));
				AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
				own = pair.Private;
				share = ((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false);
				break;
			}
			case 256: case 257: case 258: case 259: case 260: {
				DHParameters parameters = Field(group);
				DHKeyPairGenerator generator = new DHKeyPairGenerator();
				generator.Init(new DHKeyGenerationParameters(Random, parameters));
				AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
				own = pair.Private;
				share = BigIntegers.AsUnsignedByteArray(Length(parameters), ((DHPublicKeyParameters)pair.Public).Y);
				break;
			}
			default:
				throw new Jqo(270, "Unsupported group: " + qM.H(group));
			}
		}

		/// <summary>Whether the engine can use the group.</summary>
		public static bool Known(int group) {
			return group == 29 || group == 30 || (group >= 23 && group <= 25) || (group >= 256 && group <= 260);
		}

		/// <summary>Whether the group is an elliptic curve (usable for TLS 1.2 ECDHE).</summary>
		public static bool IsCurve(int group) {
			return group == 29 || group == 30 || (group >= 23 && group <= 25);
		}

		/// <summary>The group id.</summary>
		public int n() {
			return group;
		}

		/// <summary>This side's public share.</summary>
		public byte[] Share {
			get { return share; }
		}

		/// <summary>The agreed secret (after Kh).</summary>
		public byte[] Secret {
			get { return secret; }
		}

		/// <summary>Agrees the secret with the peer's share; a malformed share is refused.</summary>
		public void Kh(byte[] peer) {
			if (peer == null || peer.Length == 0) throw new Jqo(270, "Missing key share.");
			try {
				switch (group) {
				case 29: {
					X25519Agreement agreement = new X25519Agreement();
					agreement.Init(own);
					secret = new byte[agreement.AgreementSize];
					agreement.CalculateAgreement(new X25519PublicKeyParameters(peer, 0), secret, 0);
					break;
				}
				case 30: {
					X448Agreement agreement = new X448Agreement();
					agreement.Init(own);
					secret = new byte[agreement.AgreementSize];
					agreement.CalculateAgreement(new X448PublicKeyParameters(peer, 0), secret, 0);
					break;
				}
				case 23: case 24: case 25: {
					ECDomainParameters domain = Curve(group);
					ECDHBasicAgreement agreement = new ECDHBasicAgreement();
					agreement.Init(own);
					BigInteger value = agreement.CalculateAgreement(new ECPublicKeyParameters(domain.Curve.DecodePoint(peer), domain));
					secret = BigIntegers.AsUnsignedByteArray(agreement.GetFieldSize(), value);
					break;
				}
				default: {
					DHParameters parameters = Field(group);
					BigInteger y = new BigInteger(1, peer);
					if (y.CompareTo(BigInteger.One) <= 0 || y.CompareTo(parameters.P.Subtract(BigInteger.One)) >= 0) throw new ArgumentException("share out of range");
					DHBasicAgreement agreement = new DHBasicAgreement();
					agreement.Init(own);
					secret = BigIntegers.AsUnsignedByteArray(Length(parameters), agreement.CalculateAgreement(new DHPublicKeyParameters(y, parameters)));
					break;
				}
				}
			} catch (Exception e) when (!(e is Jqo)) {
				throw new Jqo(e, 270, "Invalid key share: " + e.Message);
			}
		}

		private static ECDomainParameters Curve(int group) {
			X9ECParameters curve = ECNamedCurveTable.GetByName(group == 23 ? "secp256r1" : group == 24 ? "secp384r1" : "secp521r1");
			return new ECDomainParameters(curve);
		}

		private static DHParameters Field(int group) {
			switch (group) {
			case 256: return DHStandardGroups.rfc7919_ffdhe2048;
			case 257: return DHStandardGroups.rfc7919_ffdhe3072;
			case 258: return DHStandardGroups.rfc7919_ffdhe4096;
			case 259: return DHStandardGroups.rfc7919_ffdhe6144;
			default: return DHStandardGroups.rfc7919_ffdhe8192;
			}
		}

		private static int Length(DHParameters parameters) {
			return (parameters.P.BitLength + 7) / 8;
		}
	}
}
