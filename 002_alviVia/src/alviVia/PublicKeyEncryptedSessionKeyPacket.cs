/*
 * Holds one recipient's encrypted session key: a version, a key id, a public-key algorithm, a
 * symmetric algorithm id, one or two ciphertext fields and the plain session key.
 * EncryptSessionKey builds a plaintext from the symmetric id, the key bytes and two bytes from
 * BBJ.D. It then encrypts that plaintext with ElGamal (16), with an algorithm accepted by BBJ.Da
 * through RSAParameters, or with an ECDH key agreement and AES wrap (18), and fills field1 and
 * field2. DecryptSessionKey reverses this and compares the trailing two bytes before keeping the
 * key. For algorithm 18, field2 always holds a length byte ahead of the wrapped key, both when
 * EncryptSessionKey builds it and when fW fills it.
 */
using System;
using System.Security.Cryptography;
using alviVia;

namespace alviVia {
	internal sealed class BJf : BJx {
		// member fields
		private int version;
		private int publicKeyAlgorithm;
		private byte symmetricAlgorithm;
		private edM keyId = new edM();
		/// <summary>
		/// field1 and field2 hold the ciphertext. ElGamal uses both parts, the BBJ.Da branch stores
		/// everything in field1 and leaves field2 empty, and algorithm 18 keeps the ephemeral point
		/// in field1 and the length byte plus wrapped key in field2.
		/// </summary>
		private edM field1 = new edM();
		private edM field2 = new edM();
		/// <summary>
		/// Plain key bytes only; the symmetric id byte and the two trailing bytes are kept out of
		/// this buffer.
		/// </summary>
		private edw sessionKey = new edw();

		public BJf() {
			this.t(1);
			this.version = 3;
			this.publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}

		public int GetVersion() {
				this.M();
				return this.version;
		}


		public byte[] GetKeyId() {
				this.M();
				return keyId.Y();
		}


		public void SetKeyId(byte[] l, int x) {
				// z() runs only when keyId.a reports the bytes differ, so setting the same id
				// again does nothing; SetField1 and SetField2 always call z().
				if (!keyId.a(l, x)) {
					keyId.F(l, x);
					this.z();
				}
		}


		public int GetPublicKeyAlgorithm() {
				this.M();
				return this.publicKeyAlgorithm;
		}


		public void SetPublicKeyAlgorithm(int l) {
				if (!(this.publicKeyAlgorithm == l)) {
					this.publicKeyAlgorithm = l;
					this.z();
				}
		}


		public byte[] GetField1() {
				this.M();
				return field1.Y();
		}


		public int GetField1Length() {
				this.M();
				return field1.n();
		}


		public void SetField1(byte[] l, int x) {
				field1.F(l, x);
				this.z();
		}


		public byte[] GetField2() {
				this.M();
				return this.field2.Y();
		}


		public int GetField2Length() {
				this.M();
				return this.field2.n();
		}


		public void SetField2(byte[] l, int x) {
				this.field2.F(l, x);
				this.z();
		}


		public byte GetSymmetricAlgorithm() {
				return symmetricAlgorithm;
		}


		public void SetSymmetricAlgorithm(byte l) {
				if (!(symmetricAlgorithm == l)) {
					symmetricAlgorithm = l;
					this.z();
				}
		}


		/// <summary>
		/// Unlike the other getters, these two and GetSymmetricAlgorithm do not call M() first.
		/// </summary>
		public byte[] GetSessionKey() {
				return sessionKey.Or();
		}


		public int GetSessionKeyLength() {
				return sessionKey.Of();
		}


		public void SetSessionKey(byte[] l, int x) {
				if (!sessionKey.w(l, x)) {
					sessionKey.Y(l, x);
					this.z();
				}
		}


		/// <summary>
		/// The key object's type must match the algorithm: ePx for 16, RSAParameters for BBJ.Da,
		/// JzK for 18; anything else throws 508. fingerprint and kdfParameters are used only on the
		/// 18 path.
		/// </summary>
		public void DecryptSessionKey(object key, edM fingerprint, edM kdfParameters) {
				edM decrypted = new edM();
				if (GetPublicKeyAlgorithm() == 16) {
					if (BBJ.a() || ewY.vdr) {
						throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
					}

					if (!(key is ePx)) {
						throw new ewr(508, "Mismatch key and algorithm, should not happen!");
					}

					ePg elGamalDecryptor = (ePg) JzP.cn("ElGamal");
					elGamalDecryptor.TQ((ePx) key);
					decrypted.B(elGamalDecryptor.Tb(new byte[][] { GetField1(), GetField2() }));
				}
				else if (BBJ.Da(GetPublicKeyAlgorithm())) {
					if (!(key is System.Security.Cryptography.RSAParameters)) {
						throw new ewr(508, "Mismatch key and algorithm, should not happen!");
					}

					eJf rsaDecryptor = new eJf();
					rsaDecryptor.t((System.Security.Cryptography.RSAParameters) key);
					decrypted.B(rsaDecryptor.i(GetField1()));
				}
				else if (GetPublicKeyAlgorithm() == 18) {
					if (!(key is JzK)) {
						throw new ewr(508, "Mismatch key and algorithm, should not happen!");
					}

					JzK privateKey = (JzK) key;
					// The ephemeral key takes the recipient's curve id and its point from field1;
					// L() selects which way the point bytes are loaded.
					JzK ephemeralKey = new JzK();
					ephemeralKey.uzs = privateKey.uzs;
					if (ephemeralKey.L()) {
						ephemeralKey.W = BBJ.k(GetField1());
					}
					else {
						ephemeralKey.o(GetField1());
					}

					// field2 starts with its one-byte length; only the wrapped key after it is unwrapped.
					byte[] wrappedField = GetField2();
					// The array is one byte shorter than field2 and is copied from offset 1. A
					// 41-byte field2, for example, yields the 40 bytes after the length byte, and
					// an empty field2 gives an empty copy from offset 0.
					byte[] wrappedKey = new byte[wrappedField.Length > 0 ? wrappedField.Length - 1 : 0];
					Array.Copy(wrappedField, wrappedField.Length - wrappedKey.Length, wrappedKey, 0, wrappedKey.Length);
					TransformEcdhSessionKey(decrypted, false, wrappedKey, privateKey, ephemeralKey, fingerprint, kdfParameters);
				}
				else {
					throw new ewr(508, "Unsupported asymmetric algorithm, should not happen!");
				}

				// Three bytes is the smallest layout: the id byte plus two trailing bytes. For 35
				// bytes, byte 0 is the symmetric id, bytes 1 to 32 are the key (35 - 3 = 32) and
				// bytes 33 and 34 are compared below.
				if (decrypted.n() < 3) {
					throw new ewr(508, "Invalid session key data, should not happen!");
				}

				// Assigned before the comparison, so it keeps the decrypted id even when the check
				// then throws.
				symmetricAlgorithm = decrypted.Y()[0];
				edw checksum = new edw();
				edw keyData = new edw();
				edM computedChecksum = new edM();
				checksum.Y(decrypted.aO(decrypted.n() - 2), 2);
				keyData.Y(decrypted.aO(1), decrypted.n() - 3);
				BBJ.D(keyData.Or(), keyData.Of(), computedChecksum);
				// A mismatch throws 130 and leaves sessionKey unchanged.
				if (!computedChecksum.a(checksum.Or(), checksum.Of())) {
					throw new ewr(130, "Invalid public key session key.");
				}

				sessionKey.u(keyData);
		}


		/// <summary>
		/// Reads the current sessionKey and symmetric id, so both must be set first. A 32-byte key
		/// gives 1 + 32 + 2 = 35 plaintext bytes, the layout DecryptSessionKey expects.
		/// </summary>
		public void EncryptSessionKey(object key, edM fingerprint, edM kdfParameters) {
				edM plain = new edM();
				plain.aa(GetSymmetricAlgorithm());
				plain.i(sessionKey.Or(), sessionKey.Of());
				BBJ.D(sessionKey.Or(), sessionKey.Of(), plain);
				if (GetPublicKeyAlgorithm() == 16) {
					if (BBJ.a() || ewY.vdr) {
						throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
					}

					if (!(key is ePx)) {
						throw new ewr(508, "Mismatch key and algorithm, should not happen!");
					}

					ePg elGamalEncryptor = (ePg) JzP.cn("ElGamal");
					elGamalEncryptor.TQ((ePx) key);
					byte[][] cipherParts = elGamalEncryptor.TA(plain.Y());
					SetField1(cipherParts[0], cipherParts[0].Length);
					SetField2(cipherParts[1], cipherParts[1].Length);
				}
				else if (BBJ.Da(GetPublicKeyAlgorithm())) {
					if (!(key is System.Security.Cryptography.RSAParameters)) {
						throw new ewr(508, "Mismatch key and algorithm, should not happen!");
					}

					eJf rsaEncryptor = new eJf();
					rsaEncryptor.t((System.Security.Cryptography.RSAParameters) key);
					edM cipher = new edM();
					cipher.B(rsaEncryptor.F(plain.Y()));
					SetField1(cipher.Y(), cipher.n());
					// The BBJ.Da branch stores a zero-length field2, so xs writes only field1 for
					// it.
					SetField2(ewo.j, 0);
				}
				else if (GetPublicKeyAlgorithm() == 18) {
					if (!(key is JzK)) {
						throw new ewr(508, "Mismatch key and algorithm, should not happen!");
					}

					JzK recipientKey = (JzK) key;
					JzK ephemeralKey;
					edM wrapped = new edM();
					// A new key on the recipient's curve takes the own-key role here, while
					// decryption passes the recipient's private key as own and the field1 point as
					// peer.
					ephemeralKey = eJf.a(recipientKey.uzs);
					TransformEcdhSessionKey(wrapped, true, plain.Y(), ephemeralKey, recipientKey, fingerprint, kdfParameters);
					byte[] ephemeralPoint;
					if (ephemeralKey.L()) {
						ephemeralPoint = BBJ.a(ephemeralKey.W);
					}
					else {
						ephemeralPoint = ephemeralKey.Y(false);
					}

					SetField1(ephemeralPoint, ephemeralPoint.Length);

					// plain is reused after wrapping. It receives one byte holding wrapped.n() and
					// then the wrapped bytes, the layout that fW rebuilds and DecryptSessionKey
					// strips.
					plain.k();
					BJx.w(plain, wrapped.n(), 1);
					plain.i(wrapped.Y(), wrapped.n());

					SetField2(plain.Y(), plain.n());
				}
				else {
					throw new ewr(508, "Unsupported asymmetric algorithm, should not happen!");
				}
		}


		/// <summary>
		/// Writes the version byte, the key id, the algorithm byte and then the per-algorithm
		/// fields; an empty field1 throws 113. The BBJ.Da test runs first, so it takes precedence
		/// over the 16 and 18 branches.
		/// </summary>
		protected internal override void xs(edM l) {
				BJx.w(l, this.version, 1);
				BJx.j(l, keyId.Y(), keyId.n());

				BJx.w(l, this.publicKeyAlgorithm, 1);
				if (!(field1.n() > 0)) {
					throw new ewr(113, BBJ.DU(113));
				}

				if (BBJ.Da(this.publicKeyAlgorithm)) {
					BJx.P(l, field1.Y(), field1.n());
				}
				else if (this.publicKeyAlgorithm == 16) {
					BJx.P(l, field1.Y(), field1.n());
					BJx.P(l, this.field2.Y(), this.field2.n());
				}
				else if (this.publicKeyAlgorithm == 18) {
					BJx.P(l, field1.Y(), field1.n());
					// Appended as is, because field2 already starts with its own length byte.
					l.i(this.field2.Y(), this.field2.n());
				}
				else {
					edM msg = new edM();
					msg.E("Unsupport public-key algorithms: ");
					msg.M(BBJ.HH(this.publicKeyAlgorithm));
					throw new ewr(109, msg.j());
				}
		}


		/// <summary>
		/// Only version 3 is accepted. An algorithm outside the three branches leaves both fields
		/// cleared without an error, and xs later throws 109 for it.
		/// </summary>
		protected internal override void fW() {
			this.version = H(1);
			if (!(this.version == 3)) throw new ewr(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			keyId.k();
			this.M(keyId);
			this.publicKeyAlgorithm = H(1);
			field1.k();
			this.field2.k();
			if (BBJ.Da(this.publicKeyAlgorithm)) {
				C(field1);
			}
			else if (this.publicKeyAlgorithm == 16) {
				C(field1);
				C(this.field2);
			}
			else if (this.publicKeyAlgorithm == 18) {
				C(field1);
				// The ECDH wrapped key is stored after the length byte read just before it.
				int wrappedLength = H(1);
				edM wrappedData = new edM();
				a(wrappedData, wrappedLength);
				// field2 is rebuilt as the length value followed by the data, matching what
				// EncryptSessionKey stores.
				BJx.w(this.field2, wrappedLength, 1);
				this.field2.i(wrappedData.Y(), wrappedData.n());
			}
		}


		public override string ToString() {
			base.ToString();

			this.v.M("\r\n\tVersion: ");
			this.v.S(this.GetVersion());

			this.v.M("\r\n\tKeyId: ");
			BBJ.g(GetKeyId(), 8, this.v);

			this.v.M("\r\n\tPublic-key algorithm: ");
			this.v.M(BBJ.HH(GetPublicKeyAlgorithm()));

			this.v.M("\r\n\tSymmetric algorithm: ");
			this.v.M(BBJ.HW(GetSymmetricAlgorithm()));
			// Algorithm 18 falls to the unsupported line, so its fields are not printed.
			if (BBJ.Da(GetPublicKeyAlgorithm())) {
				this.v.M("\r\n\tField1: ");
				BBJ.g(this.GetField1(), GetField1Length(), this.v);
			}
			else if (GetPublicKeyAlgorithm() == 16) {
				this.v.M("\r\n\tField1: ");
				BBJ.g(this.GetField1(), GetField1Length(), this.v);
				this.v.M("\r\n\tField2: ");
				BBJ.g(this.GetField2(), GetField2Length(), this.v);
			}
			else {
				this.v.M("\r\nUnsupported public-key algorithm!!!");
			}

			return this.v.j();
		}


		/// <summary>
		/// With wrap true, it pads data and AES-wraps it under a key derived by key agreement
		/// between ownKey and peerKey. With wrap false, it unwraps and strips the padding. Errors
		/// carry 123 when wrapping and 130 when unwrapping, except the padding check, which uses
		/// 508. Byte 2 of kdfParameters is the hash id and byte 3 the KDF symmetric id.
		/// </summary>
		public static void TransformEcdhSessionKey(edM result, bool wrap, byte[] data, JzK ownKey, JzK peerKey, edM fingerprint, edM kdfParameters) {
			edM buffer = new edM();
			int dataLength = data.Length;
			int errorCode = wrap ? 123 : 130;
			int hashAlgorithm = kdfParameters.aI(2);
			int kdfSymmetricAlgorithm = kdfParameters.aI(3);
			switch (kdfSymmetricAlgorithm) {
			case 7: //SymmetricKeyAlgorithmTag.AES_128
			case 8: //SymmetricKeyAlgorithmTag.AES_192
			case 9: //SymmetricKeyAlgorithmTag.AES_256
				 //ok
				break;
			default: //so that we give meaningful error message
				throw new ewr(errorCode, "Unsupported KDF symmetric algorithm.");
			}

			switch (hashAlgorithm) {
			case 8: //HashAlgorithmTag.SHA256: 
			case 9: //HashAlgorithmTag.SHA384: 
			case 10: //HashAlgorithmTag.SHA512:
				break;
			default: //so that we give meaningful error message
				throw new ewr(errorCode, "Unsupported KDF Hash algorithm.");
			}

			// buffer first carries the peer curve's OID into the key agreement together with the
			// algorithm id byte, the full kdfParameters, the 20-character sender text and the
			// fingerprint.
			byte[] curveOid = BBJ.DE(peerKey.uzs);
			BJx.S(buffer, curveOid);

			byte[] algorithmId = new byte[] { 0x12 };
			byte[] senderInfo = ewa.Bh("Anonymous Sender    ");

			string hashName = BBJ.HD(hashAlgorithm);
			edM keyEncryptionKey = new edM();
			eJf keyAgreement = new eJf();
			keyAgreement.H(ownKey);
			keyEncryptionKey.B(keyAgreement.O(peerKey, hashName, buffer.Y(), algorithmId, kdfParameters.Y(), senderInfo, fingerprint.Y()));
			// The length is BBJ.Dx of the KDF symmetric id divided by 8; a result of 256 gives 32
			// bytes.
			keyEncryptionKey.al(BBJ.Dx(kdfSymmetricAlgorithm) / 8);

			int outputLength;
			if (wrap) {
				// pad is always 1 to 8, so input already a multiple of 8 gains a full 8 bytes. A
				// 35-byte plaintext gets 5 bytes of value 5, giving 40.
				int pad = 8 - dataLength % 8;
				buffer.F(data, dataLength);
				for (int i = 0; i < pad; i++) {
					buffer.aM((char) pad);
				}

				data = buffer.Y();
				dataLength = buffer.n();
			}

			JrP aesWrap = new JrP();
			edM output = new edM();
			try {
				if (wrap) {
					output.B(aesWrap.n(keyEncryptionKey.Y(), data, 0, dataLength));

				}
				else {
					output.B(aesWrap.i(keyEncryptionKey.Y(), data, 0, dataLength));
				}
			}
			catch (System.Exception) {
				//this exception is for internel errors, should not happen.
				buffer.k();
				// Any exception from the wrap is reported with this text and errorCode; buffer is
				// reused for the message.
				buffer.B("Failed to %s AES cipher", wrap ? "wrap" : "unwrap");
				throw new ewr(errorCode, buffer.j());
			}

			outputLength = output.n();
			if (!wrap) {
				// The output must exceed 8 bytes, and its last byte must be at most 16 and at most
				// the length. That last byte's value is then removed from the end, so 40 bytes
				// ending in 5 give 35.
				if (!(outputLength > 8 && output.aI(outputLength - 1) <= 16) || output.aI(outputLength - 1) > outputLength) {
					throw new ewr(508, "Invalid padded session key, should not happen!");
				}
				outputLength -= output.aI(outputLength - 1);
			}

			result.F(output.Y(), outputLength);
		}
	} // PublicKeyEncryptedSessionKeyPacket
} // namespace alviVia
