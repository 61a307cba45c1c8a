using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia {
	/// <summary>
	/// One direction of a TLS session's record protection (TlsState gal: reading, gao: writing):
	/// the suite (t) and compression method (IW), then the key and IV with the record sequence
	/// number. Seal and Open protect one record's content with the suite's AEAD cipher (BouncyCastle's
	/// AES-GCM or ChaCha20-Poly1305) as TLS 1.2 (RFC 5288, 7905) or TLS 1.3 (RFC 8446 5.2) does.
	/// </summary>
	internal sealed class TlsCipherState {
		public qB t;
		private int compression;
		private byte[] key;
		private byte[] iv;
		private ulong sequence;

		/// <summary>Sets the suite.</summary>
		public void IA(qB suite) {
			t = suite;
		}

		/// <summary>Sets the suite by its id; an id the engine does not speak is refused.</summary>
		public void Ib(int id) {
			qB suite = qB.Find(id & 0xFFFF);
			if (suite == null) throw new Jqo(276, "Unsupported cipher suite: " + qB.Y(id));
			t = suite;
		}

		/// <summary>Sets the compression method (only 0, none, is spoken).</summary>
		public void IW(int method) {
			compression = method;
		}

		public int Compression {
			get { return compression; }
		}

		/// <summary>Installs the key and IV (TLS 1.2: the 4-byte salt for AES-GCM) and restarts the sequence.</summary>
		public void Keys(byte[] key, byte[] iv) {
			this.key = key;
			this.iv = iv;
			sequence = 0;
		}

		/// <summary>The protected body of a record of the type with the content.</summary>
		public byte[] Seal(int type, byte[] data, int offset, int count) {
			byte[] nonce = Nonce(null);
			byte[] content = data;
			if (t.Tls13) {
				content = new byte[count + 1];
				Buffer.BlockCopy(data, offset, content, 0, count);
				content[count] = (byte)type;
				offset = 0;
				count = content.Length;
			}
			byte[] aad = t.Tls13 ? Header(23, count + 16) : Aad(type, count);
			byte[] sealedData = Run(true, nonce, aad, content, offset, count);
			sequence++;
			if (t.Tls13 || t.Cipher != 1) return sealedData;
			byte[] body = new byte[8 + sealedData.Length];
			Buffer.BlockCopy(nonce, 4, body, 0, 8);
			Buffer.BlockCopy(sealedData, 0, body, 8, sealedData.Length);
			return body;
		}

		/// <summary>The content of a protected record body; type gives the record type and returns the content type (TLS 1.3: the inner type).</summary>
		public byte[] Open(ref int type, byte[] body) {
			try {
				byte[] content;
				if (t.Tls13) {
					content = Run(false, Nonce(null), Header(type, body.Length), body, 0, body.Length);
					int end = content.Length - 1;
					while (end >= 0 && content[end] == 0) end--;
					if (end < 0) throw new InvalidCipherTextException("no content type");
					type = content[end];
					byte[] inner = new byte[end];
					Buffer.BlockCopy(content, 0, inner, 0, end);
					content = inner;
				} else if (t.Cipher == 1) {
					if (body.Length < 24) throw new InvalidCipherTextException("record too short");
					byte[] nonce = Nonce(body);
					content = Run(false, nonce, Aad(type, body.Length - 24), body, 8, body.Length - 8);
				} else {
					if (body.Length < 16) throw new InvalidCipherTextException("record too short");
					content = Run(false, Nonce(null), Aad(type, body.Length - 16), body, 0, body.Length);
				}
				sequence++;
				return content;
			} catch (InvalidCipherTextException e) {
				throw new Jqo(e, 270, "Record failed its integrity check (bad_record_mac).");
			}
		}

		private byte[] Nonce(byte[] body) {
			byte[] nonce = new byte[12];
			if (!t.Tls13 && t.Cipher == 1) {
				Buffer.BlockCopy(iv, 0, nonce, 0, 4);
				if (body != null) Buffer.BlockCopy(body, 0, nonce, 4, 8);
				else for (int i = 0; i < 8; i++) nonce[4 + i] = (byte)(sequence >> (56 - 8 * i));
				return nonce;
			}
			Buffer.BlockCopy(iv, 0, nonce, 0, 12);
			for (int i = 0; i < 8; i++) nonce[4 + i] ^= (byte)(sequence >> (56 - 8 * i));
			return nonce;
		}

		private byte[] Aad(int type, int length) {
			byte[] aad = new byte[13];
			for (int i = 0; i < 8; i++) aad[i] = (byte)(sequence >> (56 - 8 * i));
			aad[8] = (byte)type;
			aad[9] = 3;
			aad[10] = 3;
			aad[11] = (byte)(length >> 8);
			aad[12] = (byte)length;
			return aad;
		}

		private static byte[] Header(int type, int length) {
			return new byte[] { (byte)type, 3, 3, (byte)(length >> 8), (byte)length };
		}

		private byte[] Run(bool encrypt, byte[] nonce, byte[] aad, byte[] data, int offset, int count) {
			IAeadCipher cipher = t.Cipher == 1 ? (IAeadCipher)new GcmBlockCipher(AesUtilities.CreateEngine()) : new ChaCha20Poly1305();
			cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), 128, nonce, aad));
			byte[] output = new byte[cipher.GetOutputSize(count)];
			int length = cipher.ProcessBytes(data, offset, count, output, 0);
			length += cipher.DoFinal(output, length);
			if (length == output.Length) return output;
			byte[] result = new byte[length];
			Buffer.BlockCopy(output, 0, result, 0, length);
			return result;
		}
	}
}
