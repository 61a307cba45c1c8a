using System;
using System.Linq;
using System.Security.Cryptography;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the async certificate and crypto classes (src/added/async): a certificate
	/// kept in an engine's settings (JPa) comes back as the same certificate, a subject picks one
	/// certificate out of a store, and the cipher modes the OpenPGP and XML encryption code use
	/// (full-block CFB fed in pieces, CBC with padding, AES-GCM with its tag) give the standard results,
	/// EC signatures (ECDSA P-256, Ed25519) verify only what they sign, and ECIES messages (ez) open only unchanged.
	/// </summary>
	public class AsyncCryptoTests {
		// Two self-signed RSA certificates, PEM; their names are encoded CN first, so they read "O=Test, CN=...".
		private const string TwoCertificates =
			"-----BEGIN CERTIFICATE-----\n" +
			"MIICLDCCAZWgAwIBAgIUT7i7f74UUxcE7dkcnfTIo0QUX+wwDQYJKoZIhvcNAQEL\n" +
			"BQAwJzEWMBQGA1UEAwwNZmlyc3QuZXhhbXBsZTENMAsGA1UECgwEVGVzdDAgFw0y\n" +
			"NjEyMTMxOTQ0NTBaGA8yMTI2MTExOTE5NDQ1MFowJzEWMBQGA1UEAwwNZmlyc3Qu\n" +
			"ZXhhbXBsZTENMAsGA1UECgwEVGVzdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkC\n" +
			"gYEA5TPnIxFC3yYjt2qgq1xtLE3TGm4aK373gyMf+VhQkXX5g3PSIoOeq+seldoQ\n" +
			"qRdyYgKKOjkTXDRxqwmnRhyCUF/g02c/hgTcHl7MK6Old0/rTCF4wsCBdXxFqkXa\n" +
			"ihKef1FkVJz/dBsMmw92INDKFsZto+v2t+fQIxXORk0FNnkCAwEAAaNTMFEwHQYD\n" +
			"VR0OBBYEFFZqkO9tDAloc5qXOq3a220bTMwyMB8GA1UdIwQYMBaAFFZqkO9tDAlo\n" +
			"c5qXOq3a220bTMwyMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEA\n" +
			"HX0KA50VQ+Xba0MVsNUXJCO6FyiwfZnXKsBufdWjW30YAvfyK1GhPw9fz6W2h/oZ\n" +
			"wQtFwSqvAmHhqwO3iVg18iWZBWd0KzGgOvb9z/qQomm5xJROkf1kUtLuU/e7u06f\n" +
			"jFvJZ+ynP2y1XJi5nNzqh+eJjLQ2tbdN2Pd8WcdbMUk=\n" +
			"-----END CERTIFICATE-----\n" +
			"-----BEGIN CERTIFICATE-----\n" +
			"MIICLjCCAZegAwIBAgIUIkbvf/VZjxBjg8WYk5ht/1b3hdYwDQYJKoZIhvcNAQEL\n" +
			"BQAwKDEXMBUGA1UEAwwOc2Vjb25kLmV4YW1wbGUxDTALBgNVBAoMBFRlc3QwIBcN\n" +
			"MjYxMjEzMTk0NDUwWhgPMjEyNjExMTkxOTQ0NTBaMCgxFzAVBgNVBAMMDnNlY29u\n" +
			"ZC5leGFtcGxlMQ0wCwYDVQQKDARUZXN0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCB\n" +
			"iQKBgQDmMVKwowx4zzVHKW7VwXQc9V9N0s0hUTJNxcnrHwLU3P0vYzJVoZUzM0BJ\n" +
			"Uc4/RZj8hjGp9mBkWrMQN0oaHeGDaoBQMD52c6wSOcWWalq5X2DdDNw8mwq2yUGJ\n" +
			"GrB6uAvNPKg/V2svDZt/v/U+exXnXqeGxsLi9vK5RjjfCJrAdwIDAQABo1MwUTAd\n" +
			"BgNVHQ4EFgQUOvkyKvvAVDH+/5hTKSvMMlAg9xowHwYDVR0jBBgwFoAUOvkyKvvA\n" +
			"VDH+/5hTKSvMMlAg9xowDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOB\n" +
			"gQDTuUnsfiwaQ/xBGzeRVnW1NH+ysSPAN8Fl+PKEYmzul1W8o31h/+LLnfjLBIt1\n" +
			"tp5Rw8g5QqLiuLVX++tbOPOT2rogZLqzxqdJJ5Y5qgYG7i32mWGjNKoZpdHRKjK2\n" +
			"yww3NRQ6ecq7VCslvQiQNAHHL3a5obBd2EVo2GVJtBATLg==\n" +
			"-----END CERTIFICATE-----\n";

		private static byte[] Hex(string hex) {
			return JqY.UM(hex);
		}

		[Fact]
		public void CertificateKeptInSettingsComesBackAsTheSameCertificate() {
			No second = new No(9, TwoCertificates, "", "CN=second.example");
			JPa settings = new JPa(null, new object());
			settings.yK(second);
			No again = settings.nM();
			Assert.Equal("O=Test, CN=second.example", again.YE());
			Assert.Equal(second.oc(), again.oc());
			Assert.Equal(second.YU(), again.YU());
			Assert.Equal(1, again.oY());
		}

		[Fact]
		public void SubjectPicksOneCertificateOutOfTheStore() {
			No store = new No(9, TwoCertificates, "", "*");
			Assert.Equal("O=Test, CN=first.example", store.YE());
			No[] all = store.n();
			Assert.Equal(2, all.Length);
			Assert.Equal("O=Test, CN=second.example", all[1].YE());
			Assert.Equal("O=Test, CN=second.example", new No(9, TwoCertificates, "", "second").YE());
			Assert.False(store.Yb());
			Jqo missing = Assert.Throws<Jqo>(() => new No(9, TwoCertificates, "", "CN=third.example"));
			Assert.Contains("third.example", missing.Message);
		}

		[Fact]
		public void CfbFedInPiecesGivesTheStandardCiphertextAndBack() {
			// NIST SP 800-38A F.3.13, AES-128 CFB128, first two blocks.
			byte[] key = Hex("2b7e151628aed2a6abf7158809cf4f3c"), iv = Hex("000102030405060708090a0b0c0d0e0f");
			byte[] plain = Hex("6bc1bee22e409f96e93d7e117393172aae2d8a571e03ac9c9eb76fac45af8e51");
			xe cipher = new xe();
			cipher.s("aes", key, iv, false, CipherMode.CFB, PaddingMode.None, 0, "");
			byte[] head = cipher.P(plain, 0, 5, false), tail = cipher.P(plain, 5, plain.Length - 5, true);
			byte[] encrypted = new byte[plain.Length];
			Array.Copy(head, encrypted, 5);
			Array.Copy(tail, 0, encrypted, 5, tail.Length);
			Assert.Equal(Hex("3b3fd92eb72dad20333449f8e83cfb4ac8a64537a0b3a93fcde3cdad9f1ce58b"), encrypted);
			xe back = new xe();
			back.s("aes", key, iv, true, CipherMode.CFB, PaddingMode.None, 0, "");
			Assert.Equal(plain, back.S(encrypted, 0, encrypted.Length, true));
		}

		[Fact]
		public void CbcDecryptionKeepsThePaddedBlockUntilTheEnd() {
			byte[] key = new byte[24], iv = new byte[8], plain = new byte[20];
			for (int i = 0; i < plain.Length; i++) plain[i] = (byte)(i * 7);
			byte[] encrypted;
			using (TripleDES reference = TripleDES.Create()) {
				key = reference.Key;
				reference.IV = iv;
				encrypted = reference.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			}
			xe cipher = new xe();
			cipher.s("3des", key, iv, true, CipherMode.CBC, PaddingMode.PKCS7, 0, "");
			byte[] first = cipher.S(encrypted, 0, 16, false);
			Assert.Equal(8, first.Length);
			byte[] rest = cipher.S(encrypted, 16, encrypted.Length - 16, true);
			byte[] all = new byte[first.Length + rest.Length];
			Array.Copy(first, all, first.Length);
			Array.Copy(rest, 0, all, first.Length, rest.Length);
			Assert.Equal(plain, all);
		}

		[Fact]
		public void GcmGivesTheStandardTagAndRefusesAChangedCiphertext() {
			// GCM specification test case 2: AES-128, zero key, zero 96-bit IV, one zero block.
			xe cipher = new xe();
			cipher.s("aes-gcm", new byte[16], new byte[12], false, CipherMode.ECB, PaddingMode.None, 0, "");
			cipher.L(new byte[12], 16, new byte[0]);
			Assert.Empty(cipher.Y(new byte[16], 0, 16, false));
			byte[] sealedData = cipher.Y(new byte[0], 0, 0, true);
			Assert.Equal(Hex("0388dace60b6a392f328c2b971b2fe78ab6e47d42cec13bdf53a67b21257bddf"), sealedData);
			xe opener = new xe();
			opener.s("aes-gcm", new byte[16], new byte[12], true, CipherMode.ECB, PaddingMode.None, 0, "");
			opener.L(new byte[12], 16, new byte[0]);
			Assert.Equal(new byte[16], opener.E(sealedData, 0, sealedData.Length, true));
			sealedData[0] ^= 1;
			opener.L(new byte[12], 16, new byte[0]);
			Assert.Throws<Jqo>(() => opener.E(sealedData, 0, sealedData.Length, true));
		}

		[Fact]
		public void EcSignaturesVerifyOnlyTheDigestTheySign() {
			byte[] digest = ox.Y("sha256", JqY.Ux("signed text")), other = ox.Y("sha256", JqY.Ux("other text"));
			foreach (int curve in new[] { 0, 3 }) {
				dv key = xe.a(curve);
				xe signer = new xe();
				signer.Y(key);
				byte[] signature = key.nA() ? signer.o(digest) : signer.q(digest);
				Assert.Equal(curve == 3 ? 64 : 2 * key.C(), signature.Length);
				dv publicKey = new dv();
				publicKey.I = curve;
				publicKey.A = key.A;
				publicKey.dbq = key.dbq;
				publicKey.dbr = key.dbr;
				xe verifier = new xe();
				verifier.Y(publicKey);
				Assert.True(key.nA() ? verifier.u(digest, signature) : verifier.V(digest, signature));
				Assert.False(key.nA() ? verifier.u(other, signature) : verifier.V(other, signature));
			}
		}

		[Fact]
		public void KeyPacketWrittenAndReadBackKeepsItsKeyIdAndFingerprint() {
			// An RSA key with a leading zero byte on its modulus; the packet stores it without.
			RSAParameters rsa = new RSAParameters();
			rsa.Modulus = Hex("00c1d2e3f405162738495a6b7c8d9eafb0c1d2e3f405162738495a6b7c8d9eaf01");
			rsa.Exponent = Hex("010001");
			JNa key = new JNa();
			key.S(0x5f000000);
			key.Ns(rsa);
			byte[] body = key.R();
			// Version 4, creation time, algorithm 1, then n and e as MPIs (bit count first).
			Assert.Equal(Hex("045f00000001" + "0100" + "c1d2e3f405162738495a6b7c8d9eafb0c1d2e3f405162738495a6b7c8d9eaf01" + "0011010001"), body);
			JNa read = new JNa();
			read.i(body, body.Length);
			Assert.Equal(1, read.w());
			Assert.Equal(0x5f000000L * 1000L, read.C());
			Assert.Equal(rsa.Exponent, read.j());
			Assert.Equal(((RSAParameters)key.Ud()).Modulus, ((RSAParameters)read.Ud()).Modulus);
			// v4 fingerprint: SHA-1 over 0x99, the two-byte body length and the body; key id: its last 8 bytes.
			byte[] hashed = new byte[body.Length + 3];
			hashed[0] = 0x99; hashed[2] = (byte)body.Length;
			Array.Copy(body, 0, hashed, 3, body.Length);
			byte[] expected = SHA1.Create().ComputeHash(hashed);
			JoP print = new JoP(), keyId = new JoP();
			read.n(print);
			read.L(keyId);
			Assert.Equal(expected, print.t());
			Assert.Equal(expected.Skip(12).ToArray(), keyId.t());
			// A subkey copied from it keeps its own tag and the same key; a changed key changes the fingerprint.
			JNv subkey = new JNv();
			subkey.k(read);
			Assert.Equal(14, subkey.D());
			JoP subPrint = new JoP();
			subkey.n(subPrint);
			Assert.Equal(expected, subPrint.t());
			read.q(3);
			JoP v3Print = new JoP();
			read.n(v3Print);
			Assert.Equal(16, v3Print.L());
			Assert.Equal(108, Assert.Throws<Jqo>(() => read.q(5)).n());
		}

		[Fact]
		public void KeyNameIsTheKeygripGnuPGGivesTheKeyFile() {
			// Public-key packet bodies exported by GnuPG 2.2 (Ed25519, NIST P-256) with the fingerprint and
			// keygrip it lists (gpg --with-keygrip); the key file of a secret key is named by the keygrip.
			string[,] keys = {
				{ "046b1ef96b16092b06010401da470f01010740d9481ec7e2e76bb8dd4bbf8161c4118ecb8dfa1486ad1ac6774ee6f5d00a4d47",
				  "B188EC03EEDCA2E3AA9A22ED59F3390B213038A4", "5710E7D6FE3E9A6346D9B4AF40E4F30A50CDF60E" },
				{ "046b1ef94f13082a8648ce3d03010702030471d1f2b1e4e6a3b3a14936dbd815a45eed23ef047f6d85ee899998aab7de19377e3f365c1cbd2b3c4d947a2a515d883e6529d3b40ebd073becb75ee848aa2d7a",
				  "D4A1318ABA34B69BE3D38079A2502687D197B09D", "0648A33EE63DC032C6D7EC7403D7ABDA574C4FC7" } };
			for (int index = 0; index < 2; index++) {
				byte[] body = Hex(keys[index, 0]);
				JNa key = new JNa();
				key.i(body, body.Length);
				JoP print = new JoP(), grip = new JoP();
				key.n(print);
				key.B(grip);
				Assert.Equal(Hex(keys[index, 1]), print.t());
				Assert.Equal(keys[index, 2], grip.F());
				// Read into a key object and written back, the packet is the same.
				JNa again = new JNa();
				again.S((int)(key.C() / 1000));
				again.Ns(key.Ud());
				Assert.Equal(body, again.R());
			}
		}

		[Fact]
		public void Version2KeyPacketIsWrittenWithItsValidityDays() {
			// Version 2, creation time, 90 days of validity, algorithm 1, then n and e as MPIs.
			byte[] body = Hex("025f000000005a01" + "0010c1d3" + "0011010001");
			JNa key = new JNa();
			key.i(body, body.Length);
			key.Ns(key.Ud());
			Assert.Equal(body, key.R());
			Assert.Equal(2, key.S());
		}

		[Fact]
		public void BrainpoolKeyIsWrittenWithTheCurveItWasReadWith() {
			foreach (string curve in new[] { "brainpoolP256r1", "brainpoolP384r1", "brainpoolP512r1" }) {
				// A version 4 ECDSA key packet body whose point is the curve's generator.
				byte[] oid = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(curve).GetEncoded().Skip(1).ToArray();
				byte[] point = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByName(curve).G.GetEncoded(false);
				int bits = point.Length * 8 - 5;
				byte[] body = new byte[] { 4, 0x5f, 0, 0, 0, 19 }.Concat(oid).Concat(new[] { (byte)(bits >> 8), (byte)bits }).Concat(point).ToArray();
				JNa key = new JNa();
				key.i(body, body.Length);
				JNa again = new JNa();
				again.S((int)(key.C() / 1000));
				again.Ns(key.Ud());
				Assert.Equal(body, again.R());
			}
		}

		private static async System.Threading.Tasks.Task<byte[]> Ecies(ez engine, byte[] input, bool encrypt) {
			engine.B(input);
			Jae output = new Jae();
			await engine.GV(output);
			if (encrypt) await engine.a(); else await engine.g();
			return output.i();
		}

		[Fact]
		public async System.Threading.Tasks.Task EciesMessagesOpenWithThePrivateKeyAndNotWhenChanged() {
			ez sender = new ez(null, new object());
			await sender.GR(0);
			sender.Gn(sender.L());
			byte[] first = new byte[1000], second = new byte[50];
			new Random(1).NextBytes(first); new Random(2).NextBytes(second);
			byte[] firstSealed = await Ecies(sender, first, true);
			// A second message through the same object is sealed on its own, not joined to the first.
			byte[] secondSealed = await Ecies(sender, second, true);
			ez receiver = new ez(null, new object());
			receiver.GQ(sender.L());
			Assert.Equal(first, await Ecies(receiver, firstSealed, false));
			Assert.Equal(second, await Ecies(receiver, secondSealed, false));
			firstSealed[firstSealed.Length - 1] ^= 1;
			await Assert.ThrowsAnyAsync<Exception>(() => Ecies(receiver, firstSealed, false));
		}
	}
}
