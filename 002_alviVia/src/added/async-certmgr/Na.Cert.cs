/*
 * Generates, reads and writes keys and certificates through BouncyCastle, and checks revocation
 * over HTTP. Certificate creation calls ph when the caller supplies no usable key. Certificate
 * creation and request signing both get the issuer's key through IssuerKey, and each picks its
 * signature algorithm with SignatureName from the hash name and the signer's key type. Export
 * dispatches on the upper-cased format name and reuses the PEM key writers ge and oL. The OCSP and
 * CRL checks share IssuerOf, which picks the issuer out of the supplied chain, and Http, which
 * posts or fetches synchronously; failures surface as Jqo errors with a code per area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace alviVia {
	/// <summary>
	/// Na members of the certificate manager (AsyncCertManagerEngine), on BouncyCastle: keys made (ph: RSA, DSA,
	/// ECDSA_P256/384/521, Ed25519, Ed448), read (gW, D: a CryptoAPI public key blob) and written
	/// (ge, oR private, oL public); certificates made into a PFX (b: self-signed, or signed by an
	/// issuer certificate's key), requests made (H) and signed (v), names (Yw, YQ), a PEM block's DER
	/// (pX), certificate data read (gL) and exported (t: X509 / PEM, DER / CER, PKCS1, PKCS8, PFX /
	/// PKCS12, P7B, OpenSSH, SSH2, XML, JWK), and the revocation checks of a certificate by OCSP (b)
	/// and CRL (M), over HTTP to the addresses the certificate names.
	/// </summary>
	internal partial class Na {
		// ---- keys ----

		/// <summary>A new key of an algorithm ("RSA", "DSA", "ECDSA_P256" ..., "Ed25519", "Ed448") and size.</summary>
		public static KC ph(string algorithm, int bits) {
			// A null algorithm becomes RSA, and upper-casing makes the names case-insensitive, so
			// "ecdsa_p384" and "ECDSA_P384" are the same request.
			string name = (algorithm ?? "RSA").ToUpperInvariant();
			IAsymmetricCipherKeyPairGenerator generator;
			KeyGenerationParameters parameters;
			// One random source serves both the DSA domain generation and the key generation.
			SecureRandom random = new SecureRandom();
			if (name == "DSA") {
				DsaParametersGenerator domain = new DsaParametersGenerator();
				// The DSA domain size is capped at 1024 bits with certainty 80: a request for 512
				// gets 512, and one for 2048 or 3072 gets 1024.
				domain.Init(bits <= 1024 ? bits : 1024, 80, random);
				generator = new DsaKeyPairGenerator();
				parameters = new DsaKeyGenerationParameters(random, domain.GenerateParameters());
			} else if (name.StartsWith("ECDSA", StringComparison.Ordinal)) {
				// The curve is chosen by suffix only: "ECDSA_P384" gives P-384, "ECDSA_P521" gives
				// P-521, and "ECDSA", "ECDSA_P256" or any other ECDSA name gives P-256.
				string curve = name.EndsWith("384", StringComparison.Ordinal) ? "P-384" : name.EndsWith("521", StringComparison.Ordinal) ? "P-521" : "P-256";
				generator = new ECKeyPairGenerator("ECDSA");
				parameters = new ECKeyGenerationParameters(Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetOid(curve), random);
			} else if (name == "ED25519") {
				generator = new Ed25519KeyPairGenerator();
				parameters = new Ed25519KeyGenerationParameters(random);
			} else if (name == "ED448") {
				generator = new Ed448KeyPairGenerator();
				parameters = new Ed448KeyGenerationParameters(random);
			} else if (name == "RSA" || name.Length == 0) {
				generator = new RsaKeyPairGenerator();
				parameters = new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), random, bits > 0 ? bits : 2048, 100);
			} else {
				// Any name not matched above, for example "ECDH", fails with error 202 before a
				// generator exists.
				throw new Jqo(202, "Unsupported key algorithm: " + algorithm + ".");
			}
			generator.Init(parameters);
			AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
			// Only the private half of the generated pair is handed to Nv.Key.
			return Nv.Key(pair.Private, null);
		}

		private static byte[] PrivateDer(KC key) {
			// Error 121 when the key has no private part; both PEM export and PKCS8 export come
			// through here.
			if (key.Private == null) throw new Jqo(121, "The key has no private part.");
			return PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).GetDerEncoded();
		}

		/// <summary>The private key as PKCS#8 PEM (encrypted with the password when one is given).</summary>
		public static string ge(KC key, string password) {
			if (JqY.bL(password)) return JqY.UQ(JqY.QU(PrivateDer(key), "PRIVATE KEY"));
			StringWriter text = new StringWriter();
			PemWriter writer = new PemWriter(text);
			// This path writes an encrypted PKCS#8 PEM block through BouncyCastle's PKCS#8
			// generator, using PBE with SHA-1 and triple DES keyed by the password's characters.
			writer.WriteObject(new Pkcs8Generator(key.Private, Pkcs8Generator.PbeSha1_3DES) { Password = password.ToCharArray() });
			writer.Writer.Flush();
			return text.ToString();
		}

		/// <summary>The private key as PEM (the CSRKey setting).</summary>
		public static string oR(KC key) {
			return ge(key, "");
		}

		/// <summary>The public key as PEM (SubjectPublicKeyInfo).</summary>
		public static string oL(KC key) {
			// The public key is encoded as SubjectPublicKeyInfo DER and wrapped as a "PUBLIC KEY"
			// PEM block, whatever the key algorithm.
			return JqY.UQ(JqY.QU(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key.Public).GetDerEncoded(), "PUBLIC KEY"));
		}

		/// <summary>Reads a PEM key (private, or public) into key.</summary>
		public static void gW(KC key, string text) {
			PemReader reader = new PemReader(new StringReader(text ?? ""));
			// PemReader yields a key pair for a private-key PEM and a bare key parameter for a
			// public-key PEM; when both halves are present the private one is taken. Null text is
			// read as empty, which finds nothing and ends in error 202.
			object item = reader.ReadObject();
			AsymmetricCipherKeyPair pair = item as AsymmetricCipherKeyPair;
			AsymmetricKeyParameter parameters = pair != null ? pair.Private : item as AsymmetricKeyParameter;
			if (parameters == null) throw new Jqo(202, "No key found.");
			KC read = Nv.Key(parameters, null);
			// The fields are copied into the caller's object instead of replacing it, so holders
			// of that KC see the new key; its Name is left untouched.
			key.Public = read.Public;
			key.Private = read.Private;
			key.dkh = read.dkh;
		}

		/// <summary>Reads a CryptoAPI PUBLICKEYBLOB (an RSA key) into key.</summary>
		public static void D(KC key, byte[] blob, bool a, bool b, string name) {
			// The blob needs at least the 20 header bytes, its first byte holding the
			// PUBLICKEYBLOB type; the bit length and public exponent are read at offsets 12 and
			// 16.
			if (blob.Length < 20 || blob[0] != 6) throw new Jqo(202, "Not a public key blob.");
			int bits = BitConverter.ToInt32(blob, 12);
			int exponent = BitConverter.ToInt32(blob, 16);
			// The modulus follows the header in little-endian order: a 2048-bit key gives 256
			// bytes copied from offset 20, then reversed to big-endian for a positive BigInteger.
			byte[] modulus = new byte[bits / 8];
			Array.Copy(blob, 20, modulus, 0, modulus.Length);
			Array.Reverse(modulus);
			key.Public = new RsaKeyParameters(false, new BigInteger(1, modulus), BigInteger.ValueOf(exponent));
			key.Private = null;
			key.dkh = 1;
		}

		/// <summary>The DER of the first PEM block of a label.</summary>
		public static byte[] pX(string pem, string label) {
			// Only the first BEGIN marker and the first END marker of the label count; error 202
			// when either is missing or the END comes first.
			string begin = "-----BEGIN " + label + "-----", end = "-----END " + label + "-----";
			int at = pem.IndexOf(begin, StringComparison.Ordinal), stop = pem.IndexOf(end, StringComparison.Ordinal);
			if (at < 0 || stop < at) throw new Jqo(202, "No " + label + " found.");
			// Line breaks are removed from the text between the markers and the rest is
			// base64-decoded, so the body must be plain base64 with no header lines.
			return Convert.FromBase64String(pem.Substring(at + begin.Length, stop - at - begin.Length).Replace("\r", "").Replace("\n", "").Trim());
		}

		// ---- names ----

		/// <summary>Subject alternative names from text.</summary>
		public static zd Yw(string names) {
			return new zd(names);
		}

		/// <summary>The text of an encoded subject alternative names value.</summary>
		public static string YQ(byte[] names) {
			return zd.Text(names);
		}

		private static X509Name Dn(string subject) {
			// Semicolons become commas, so "CN=a; O=b" parses like "CN=a, O=b"; the true flag
			// makes BouncyCastle reverse the order of the components.
			return new X509Name(true, (subject ?? "").Replace(";", ","));
		}

		// ---- certificates ----

		private static string SignatureName(string hash, AsymmetricKeyParameter key) {
			// The hash name is normalised: "sha-384" becomes "SHA384", and null or empty becomes
			// "SHA256".
			string h = (hash ?? "SHA256").Replace("-", "").ToUpperInvariant();
			if (h.Length == 0) h = "SHA256";
			// Ed25519 and Ed448 keys ignore the hash; an EC key with SHA384 gives
			// "SHA384WITHECDSA", and any key not matched, RSA included, gets the WITHRSA suffix.
			if (key is Ed25519PrivateKeyParameters) return "Ed25519";
			if (key is Ed448PrivateKeyParameters) return "Ed448";
			if (key is ECPrivateKeyParameters) return h + "WITHECDSA";
			if (key is DsaPrivateKeyParameters) return h + "WITHDSA";
			return h + "WITHRSA";
		}

		/// <summary>The private key of a certificate's store (null when the store holds none).</summary>
		internal static AsymmetricKeyParameter Private(No cert) {
			return PrivateKey(cert);
		}

		private static AsymmetricKeyParameter IssuerKey(No issuer) {
			// The issuer certificate's own key from Bare is tried first, then PrivateKey; error
			// 121 when neither yields one.
			AsymmetricKeyParameter key = issuer.Bare();
			if (key == null) key = PrivateKey(issuer);
			if (key == null) throw new Jqo(121, "No private key found for the issuer certificate.");
			return key;
		}

		private static X509Certificate Parse(byte[] der) {
			return new X509CertificateParser().ReadCertificate(der);
		}

		/// <summary>
		/// A new certificate with its key as a PFX (password): self-signed, or signed by the issuer
		/// certificate's key; valid from offset days from now for validity days; the key given, or a
		/// new one of the algorithm and size; the extensions (Nq: OID, DER value, critical) added.
		/// </summary>
		public static byte[] b(string subject, int serial, string password, int offset, int validity, No issuer, KC key, Joi extensions, int keyLength, string signatureAlgorithm, string keyAlgorithm) {
			// A new key is generated when none is given or the given one lacks a private part;
			// keyLength is handed on to ph as the size.
			if (key == null || key.Private == null) key = ph(JqY.bL(keyAlgorithm) ? "RSA" : keyAlgorithm, keyLength);
			// Without an issuer the certificate is signed with its own new key and its issuer name
			// equals its subject name.
			AsymmetricKeyParameter signer = issuer == null ? key.Private : IssuerKey(issuer);
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BigInteger.ValueOf(serial));
			generator.SetSubjectDN(Dn(subject));
			// With an issuer, the issuer name is taken from the issuer certificate's subject,
			// parsed from its DER.
			generator.SetIssuerDN(issuer == null ? Dn(subject) : Parse(issuer.YU()).SubjectDN);
			// Validity starts at midnight UTC: offset -1 with validity 0 gives notBefore yesterday
			// 00:00 and notAfter 365 days after that.
			DateTime from = DateTime.UtcNow.Date.AddDays(offset);
			generator.SetNotBefore(from);
			generator.SetNotAfter(from.AddDays(validity > 0 ? validity : 365));
			generator.SetPublicKey(key.Public);
			foreach (object item in extensions ?? new Joi()) {
				Nq extension = item as Nq;
				// An item is skipped when it is not an Nq or its OID text or value is empty; the
				// value must be complete DER for Asn1Object.FromByteArray.
				if (extension == null || JqY.bL(extension.E()) || extension.X() == null || extension.X().Length == 0) continue;
				generator.AddExtension(new DerObjectIdentifier(extension.E()), extension.w(), Asn1Object.FromByteArray(extension.X()));
			}
			X509Certificate certificate = generator.Generate(new Asn1SignatureFactory(SignatureName(signatureAlgorithm, signer), signer));
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			// The PKCS#12 entry is stored under the subject string as alias, with a chain of just
			// the new certificate.
			store.SetKeyEntry(subject, new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(certificate) });
			MemoryStream output = new MemoryStream();
			// A null password is saved as an empty one.
			store.Save(output, (password ?? "").ToCharArray(), new SecureRandom());
			return output.ToArray();
		}

		/// <summary>A certificate request (PKCS#10) for the subject, signed by the key, with the attributes (vJ).</summary>
		public static JPe H(KC key, string subject, string signatureAlgorithm, Joi attributes) {
			if (key.Private == null) throw new Jqo(121, "A private key is needed to sign the request.");
			Asn1EncodableVector set = new Asn1EncodableVector();
			// Each NJ item's DER goes into the request's attribute set; items of other types are
			// skipped.
			foreach (object item in attributes ?? new Joi()) {
				NJ attribute = item as NJ;
				if (attribute != null) set.Add(Asn1Object.FromByteArray(attribute.L()));
			}
			Pkcs10CertificationRequest request = new Pkcs10CertificationRequest(new Asn1SignatureFactory(SignatureName(signatureAlgorithm, key.Private), key.Private), Dn(subject), key.Public, new DerSet(set));
			return new JPe(request.GetEncoded());
		}

		/// <summary>Signs a certificate request (PEM or DER) with the issuer certificate's key: the new certificate as PEM.</summary>
		public static string v(byte[] csr, int serial, int offset, int validity, No issuer, string signatureAlgorithm) {
			string text = JqY.UQ(csr);
			// The data is read as text to detect PEM: the "NEW CERTIFICATE REQUEST" label is used
			// when it appears, else "CERTIFICATE REQUEST"; without a BEGIN marker the bytes are
			// taken as DER.
			byte[] der = text.IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0 ? pX(text, text.IndexOf("NEW CERTIFICATE REQUEST", StringComparison.Ordinal) >= 0 ? "NEW CERTIFICATE REQUEST" : "CERTIFICATE REQUEST") : csr;
			Pkcs10CertificationRequest request = new Pkcs10CertificationRequest(der);
			// The request must carry a valid signature by its own key, else error 285, before any
			// issuer key is looked up.
			if (!request.Verify()) throw new Jqo(285, "The certificate request's signature does not verify.");
			AsymmetricKeyParameter signer = IssuerKey(issuer);
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BigInteger.ValueOf(serial));
			generator.SetSubjectDN(request.GetCertificationRequestInfo().Subject);
			generator.SetIssuerDN(Parse(issuer.YU()).SubjectDN);
			DateTime from = DateTime.UtcNow.Date.AddDays(offset);
			generator.SetNotBefore(from);
			generator.SetNotAfter(from.AddDays(validity > 0 ? validity : 365));
			generator.SetPublicKey(request.GetPublicKey());
			// Only extension-request attributes are used, and of each only its first value; every
			// extension requested there is copied with its criticality, and other attributes are
			// dropped.
			foreach (Asn1Encodable item in request.GetCertificationRequestInfo().Attributes ?? new DerSet()) {
				AttributePkcs attribute = AttributePkcs.GetInstance(item);
				if (!attribute.AttrType.Equals(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest)) continue;
				X509Extensions requested = X509Extensions.GetInstance(attribute.AttrValues[0]);
				foreach (DerObjectIdentifier oid in requested.ExtensionOids) {
					X509Extension extension = requested.GetExtension(oid);
					generator.AddExtension(oid, extension.IsCritical, extension.GetParsedValue());
				}
			}
			X509Certificate certificate = generator.Generate(new Asn1SignatureFactory(SignatureName(signatureAlgorithm, signer), signer));
			return JqY.UQ(JqY.QU(certificate.GetEncoded(), "CERTIFICATE"));
		}

		/// <summary>A certificate from data (PEM, DER, base64 or a file); subject[0] gets its subject.</summary>
		public static No gL(string data, string[] subject) {
			No certificate = new No(data);
			// The subject array must have at least one element, which receives the subject.
			subject[0] = certificate.YE();
			return certificate;
		}

		// ---- export ----

		/// <summary>Certificate data (and its key, when includeKey) in a format; an unknown format is error 292.</summary>
		public static byte[] t(Nv data, string format, bool includeKey, string password, Hashtable options) {
			X509Certificate certificate = data.Certificate();
			KC key = data.nx();
			string name = (format ?? "").ToUpperInvariant();
			// The Comment option is read here for the SSH formats; a missing one means no comment.
			string comment = options != null && options["Comment"] != null ? (string)options["Comment"] : "";
			switch (name) {
				case "X509":
				case "PEM": {
					string text = certificate == null ? "" : JqY.UQ(JqY.QU(certificate.GetEncoded(), "CERTIFICATE"));
					// For PEM the certificate block comes first and the private key's PEM is
					// appended after it, only when includeKey and a private part exists.
					if (includeKey && key != null && key.Private != null) text += ge(key, password);
					return JqY.UF(text);
				}
				case "DER":
				case "CER":
					return certificate.GetEncoded();
				case "PKCS1": {
					if (key == null) throw new Jqo(121, "No key to export.");
					StringWriter text = new StringWriter();
					PemWriter writer = new PemWriter(text);
					// PKCS1 writes the private key when includeKey and one exists, otherwise the
					// public key; error 121 when there is no key object.
					writer.WriteObject(includeKey && key.Private != null ? (object)key.Private : key.Public);
					writer.Writer.Flush();
					return JqY.UF(text.ToString());
				}
				case "PKCS8":
					if (key == null) throw new Jqo(121, "No key to export.");
					// PKCS8 gives the private key through ge, encrypted under the ge rules above,
					// or else the public key as SubjectPublicKeyInfo PEM.
					return JqY.UF(includeKey && key.Private != null ? ge(key, password) : oL(key));
				case "PFX":
				case "PKCS12":
					return data.Pfx(password);
				case "P7B":
				case "PKCS7":
					return data.M();
				case "OPENSSH":
				case "OPENSSHPUBLICKEY": {
					// The certificate's public key is preferred; the key object's is used only
					// when no certificate is present.
					AsymmetricKeyParameter publicKey = certificate != null ? certificate.GetPublicKey() : key.Public;
					byte[] blob = OpenSshPublicKeyUtilities.EncodePublicKey(publicKey);
					string type = new Kf(blob).Yo();
					// One line: key type, base64 blob, then the comment after a space when there
					// is one.
					return JqY.UF(type + " " + Convert.ToBase64String(blob) + (comment.Length > 0 ? " " + comment : "") + "\n");
				}
				case "SSH2":
				case "SSH2PUBLICKEY": {
					AsymmetricKeyParameter publicKey = certificate != null ? certificate.GetPublicKey() : key.Public;
					// The SSH2 body is base64 broken into 76-character lines, with the comment
					// quoted in a header line.
					string body = Convert.ToBase64String(OpenSshPublicKeyUtilities.EncodePublicKey(publicKey), Base64FormattingOptions.InsertLineBreaks);
					return JqY.UF("---- BEGIN SSH2 PUBLIC KEY ----\r\n" + (comment.Length > 0 ? "Comment: \"" + comment + "\"\r\n" : "") + body + "\r\n---- END SSH2 PUBLIC KEY ----\r\n");
				}
				case "XML": {
					RsaKeyParameters rsa = (certificate != null ? certificate.GetPublicKey() : key.Public) as RsaKeyParameters;
					if (rsa == null) throw new Jqo(292, "XML export takes an RSA key.");
					System.Security.Cryptography.RSA dotnet = System.Security.Cryptography.RSA.Create();
					// Private parameters go in only when includeKey and the private key has CRT
					// form; otherwise just the public RSA key is imported.
					if (includeKey && key != null && key.Private is RsaPrivateCrtKeyParameters) dotnet.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)key.Private));
					else dotnet.ImportParameters(DotNetUtilities.ToRSAParameters(rsa));
					return JqY.UF(dotnet.ToXmlString(includeKey && key != null && key.Private != null));
				}
				case "JWK":
					// The private key reaches the JWK only when includeKey is set.
					return JqY.UF(Jwk(certificate != null ? certificate.GetPublicKey() : key.Public, includeKey && key != null ? key.Private : null, options));
				default:
					throw new Jqo(292, "Unsupported format: " + format + ".");
			}
		}

		private static string B64(BigInteger value) {
			// Base64url without padding over the unsigned big-endian bytes: exponent 65537 is
			// bytes 01 00 01, giving "AQAB".
			return Convert.ToBase64String(value.ToByteArrayUnsigned()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		private static string B64(byte[] value) {
			return Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		/// <summary>A JSON Web Key: kty and the key values, then the attributes (CertAttrs: "JWK_n_name" = value, x5c a JSON array).</summary>
		private static string Jwk(AsymmetricKeyParameter publicKey, AsymmetricKeyParameter privateKey, Hashtable options) {
			List<string> members = new List<string>();
			RsaKeyParameters rsa = publicKey as RsaKeyParameters;
			ECPublicKeyParameters ec = publicKey as ECPublicKeyParameters;
			Ed25519PublicKeyParameters ed = publicKey as Ed25519PublicKeyParameters;
			if (rsa != null) {
				members.Add("\"kty\":\"RSA\"");
				members.Add("\"n\":\"" + B64(rsa.Modulus) + "\"");
				members.Add("\"e\":\"" + B64(rsa.Exponent) + "\"");
				RsaPrivateCrtKeyParameters crt = privateKey as RsaPrivateCrtKeyParameters;
				if (crt != null) {
					members.Add("\"d\":\"" + B64(crt.Exponent) + "\"");
					members.Add("\"p\":\"" + B64(crt.P) + "\"");
					members.Add("\"q\":\"" + B64(crt.Q) + "\"");
					members.Add("\"dp\":\"" + B64(crt.DP) + "\"");
					members.Add("\"dq\":\"" + B64(crt.DQ) + "\"");
					members.Add("\"qi\":\"" + B64(crt.QInv) + "\"");
				}
			} else if (ec != null) {
				// Coordinate length in bytes from the field size: 256 bits gives 32, 384 gives 48,
				// 521 gives 66; any length other than 32 or 48 is named P-521.
				int size = (ec.Parameters.Curve.FieldSize + 7) / 8;
				members.Add("\"kty\":\"EC\"");
				members.Add("\"crv\":\"" + (size == 32 ? "P-256" : size == 48 ? "P-384" : "P-521") + "\"");
				// Normalising the point makes its affine coordinates available for x and y.
				Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
				members.Add("\"x\":\"" + B64(dv.X(q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), size)) + "\"");
				members.Add("\"y\":\"" + B64(dv.X(q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), size)) + "\"");
				ECPrivateKeyParameters d = privateKey as ECPrivateKeyParameters;
				if (d != null) members.Add("\"d\":\"" + B64(dv.X(d.D.ToByteArrayUnsigned(), size)) + "\"");
			} else if (ed != null) {
				members.Add("\"kty\":\"OKP\"");
				members.Add("\"crv\":\"Ed25519\"");
				members.Add("\"x\":\"" + B64(ed.GetEncoded()) + "\"");
				Ed25519PrivateKeyParameters d = privateKey as Ed25519PrivateKeyParameters;
				if (d != null) members.Add("\"d\":\"" + B64(d.GetEncoded()) + "\"");
			} else {
				throw new Jqo(292, "JWK export takes an RSA, EC or Ed25519 key.");
			}
			// The attribute names are sorted ordinally so the output order does not depend on the
			// dictionary.
			IDictionary attributes = options == null ? null : options["CertAttrs"] as IDictionary;
			if (attributes != null) {
				List<string> names = new List<string>();
				foreach (object name in attributes.Keys) names.Add((string)name);
				names.Sort(StringComparer.Ordinal);
				foreach (string name in names) {
					string value = attributes[name] as string;
					if (JqY.bL(value)) continue;
					// The first six characters of a name are dropped, so "JWK_1_kid" becomes
					// "kid"; a name of six characters or fewer is used whole.
					string member = name.Length > 6 ? name.Substring(6) : name;
					// A value starting with "[" goes in unquoted as a JSON array; others are
					// quoted with only their double quotes escaped.
					bool raw = value.StartsWith("[", StringComparison.Ordinal);
					members.Add("\"" + member + "\":" + (raw ? value : "\"" + value.Replace("\"", "\\\"") + "\""));
				}
			}
			return "{" + string.Join(",", members.ToArray()) + "}";
		}

		// ---- revocation ----

		private static X509Certificate IssuerOf(No cert, Joi chain) {
			// The issuer is the first chain certificate whose subject name is equivalent to this
			// certificate's issuer name; non-No items are skipped, and error 280 follows when none
			// matches.
			X509Certificate subject = Parse(cert.YU());
			foreach (object item in chain) {
				No candidate = item as No;
				if (candidate == null) continue;
				X509Certificate parsed = Parse(candidate.YU());
				if (parsed.SubjectDN.Equivalent(subject.IssuerDN)) return parsed;
			}
			throw new Jqo(280, "The issuer certificate of " + subject.SubjectDN + " is not in the chain.");
		}

		private static byte[] Http(string url, byte[] body, string contentType) {
			// The request times out after 30 seconds; with a body it is a POST of that content
			// type, without one the default GET.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Timeout = 30000;
			if (body != null) {
				request.Method = "POST";
				request.ContentType = contentType;
				using (Stream output = request.GetRequestStream()) output.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
			using (Stream input = response.GetResponseStream()) {
				// The whole response is buffered in memory before it is returned.
				MemoryStream data = new MemoryStream();
				input.CopyTo(data);
				return data.ToArray();
			}
		}

		/// <summary>Checks a certificate by OCSP with its issuer from the chain (the responder the certificate names unless url is given); throws when it is revoked or unknown.</summary>
		public static void b(No cert, No issuerHint, Joi chain, string url, bool required, string timePoint) {
			X509Certificate subject = Parse(cert.YU());
			X509Certificate issuer = IssuerOf(cert, chain);
			// With no url given, the Authority Information Access extension is searched, and the
			// last OCSP location listed wins.
			if (JqY.bL(url)) {
				Asn1OctetString aia = subject.GetExtensionValue(X509Extensions.AuthorityInfoAccess);
				if (aia != null) {
					foreach (AccessDescription access in AuthorityInformationAccess.GetInstance(Asn1Object.FromByteArray(aia.GetOctets())).GetAccessDescriptions())
						if (access.AccessMethod.Equals(AccessDescription.IdADOcsp)) url = access.AccessLocation.Name.ToString();
				}
			}
			if (JqY.bL(url)) throw new Jqo(284, "The certificate names no OCSP responder.");
			OcspReqGenerator generator = new OcspReqGenerator();
			// The single request identifies the certificate by SHA-1 hashes of the issuer's name
			// and key plus the serial number.
			generator.AddRequest(new CertificateID(CertificateID.HashSha1, issuer, subject.SerialNumber));
			OcspResp response = new OcspResp(Http(url, generator.Generate().GetEncoded(), "application/ocsp-request"));
			// Any OCSP status other than 0 (successful) fails with error 284 before the body is
			// read.
			if (response.Status != 0) throw new Jqo(284, "The OCSP responder answered with status " + response.Status + ".");
			BasicOcspResp basic = (BasicOcspResp)response.GetResponseObject();
			// The first single response whose serial matches decides: BouncyCastle's null status
			// means good, revoked fails, and any other status is treated as unknown and fails.
			foreach (SingleResp single in basic.Responses) {
				if (!single.GetCertID().SerialNumber.Equals(subject.SerialNumber)) continue;
				object status = single.GetCertStatus();
				if (status == null) return;
				if (status is RevokedStatus) throw new Jqo(284, "The certificate has been revoked (OCSP).");
				throw new Jqo(284, "The OCSP responder does not know the certificate.");
			}
			// A response without an entry for the serial also fails with error 284.
			throw new Jqo(284, "The OCSP response does not cover the certificate.");
		}

		/// <summary>Checks a certificate against the CRLs it names (verified with its issuer from the chain); throws when it is revoked.</summary>
		public static void M(No cert, int flags, No issuerHint, Joi chain, string url, bool required, string timePoint) {
			X509Certificate subject = Parse(cert.YU());
			X509Certificate issuer = IssuerOf(cert, chain);
			// An explicit url is checked first, then each URI name of the distribution points;
			// relative names and non-URI names are skipped.
			List<string> urls = new List<string>();
			if (!JqY.bL(url)) urls.Add(url);
			Asn1OctetString points = subject.GetExtensionValue(X509Extensions.CrlDistributionPoints);
			if (points != null) {
				foreach (DistributionPoint point in CrlDistPoint.GetInstance(Asn1Object.FromByteArray(points.GetOctets())).GetDistributionPoints()) {
					GeneralNames names = point.DistributionPointName == null ? null : point.DistributionPointName.Name as GeneralNames;
					if (names == null) continue;
					foreach (GeneralName name in names.GetNames())
						if (name.TagNo == GeneralName.UniformResourceIdentifier) urls.Add(name.Name.ToString());
				}
			}
			if (urls.Count == 0) throw new Jqo(283, "The certificate names no CRL.");
			foreach (string address in urls) {
				// Every URL is fetched in turn, and each CRL must verify against the issuer's
				// public key before its revocation list is consulted.
				X509Crl crl = new X509CrlParser().ReadCrl(Http(address, null, null));
				crl.Verify(issuer.GetPublicKey());
				// Revocation in any one CRL fails with error 283; the check passes only after all
				// the listed CRLs have been read.
				if (crl.IsRevoked(subject)) throw new Jqo(283, "The certificate has been revoked (CRL).");
			}
		}
	}
}
