/*
 * Seals and opens length-prefixed SSH packets with an AEAD cipher, either AES-GCM or
 * ChaCha20-Poly1305, which the constructor picks by name. G reads a packet's 4-byte length field
 * to size it, then waits until the whole packet is present. TransformPacket then copies the header
 * through, transforms the body under the given nonce, and either appends or supplies the tag. For
 * ChaCha, a second cipher keyed by the upper half of the key transforms the length field itself,
 * and M does that work. The packet field holds the pending size between calls.
 */
using System;
using System.Security.Cryptography;
namespace alviVia
{
	internal sealed class JCg : ICryptoTransform, IDisposable
	{
		private wu cipher = null;
		private bool encrypting = false;
		private byte[] packet = null;
		private bool useChaCha = false;
		private xP lengthCipher = null;
		private byte[] lengthKey = null;
		private bool disposed = false;
		public JCg(byte[] key, byte[] iv, int tagSize, bool encrypt, bool chaCha)
		{
			try
			{
				useChaCha = chaCha;
				if (chaCha)
				{
					if (JY.biq)
						throw new Jqo("Chacha is not supported in FIPS compliance mode.");
					cipher = (wu) dL.n("CHACHA20-POLY1305");
					((dB) cipher).C(true);
					// A 64-byte key is split: bytes 32 to 63 key the length cipher and bytes 0 to
					// 31 key the packet cipher.
					lengthKey = JqY.S(key, 32, 32);
					key = JqY.S(key, 0, 32);
					lengthCipher = new xP();
				}
				else
				{
					cipher = (wu) dL.n("aes-gcm");
				}
				cipher.e(key);
				cipher.Wf(iv);
				cipher.R(tagSize);
			}
			catch (CryptographicException)
			{
			}
			encrypting = encrypt;
		}
		/// <summary>
		/// The length cipher is reset and rekeyed with the packet nonce on every call, so each
		/// length field is transformed on its own. With an output buffer the 4 transformed bytes
		/// are written there and 0 is returned; otherwise they are read back as the length.
		/// </summary>
		public int M(byte[] data, int offset, byte[] nonce, byte[] output, int outputOffset)
		{
			if (JY.biq)
				throw new Jqo("Chacha is not supported in FIPS compliance mode.");
			lengthCipher.n();
			lengthCipher.k(lengthKey, nonce, 0L);
			byte[] lengthBytes = JqY.S(data, offset, 4);
			lengthCipher.M(lengthBytes);
			if (output != null)
			{
				Array.Copy(lengthBytes, 0, output, outputOffset, 4);
				return 0;
			}
			return JqY.L(lengthBytes, 0, 4);
		}
		public int G(byte[] nonce, byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			if (packet == null)
			{
				if (inputCount < 4)
				{
					return 0;
				}
				if (useChaCha && !encrypting)
				{
					// An incoming ChaCha length field is encrypted, so it is decrypted before
					// sizing. For example, length 32 with a 128-bit tag gives 4 + 32 + 16 = 52
					// bytes.
					packet = new byte[4 + M(input, inputOffset, nonce, null, 0) + cipher.B() / 8];
				}
				else
				{
					packet = new byte[4 + JqY.L(input, inputOffset, 4) + cipher.B() / 8];
				}
			}
			// The input must hold the whole packet from its start. A short call returns 0 but
			// keeps the size, and the caller must pass the full buffer again later.
			if (!(inputCount < packet.Length))
			{
				int length;
				try
				{
					// For GCM the length field value must be a multiple of 16, because E() minus
					// the header and tag leaves exactly that value.
					if (!useChaCha && (E() - 4 - cipher.B() / 8) % 16 != 0)
					{
						throw new Jqo(1014, "Invalid packet.");
					}
					if (useChaCha && encrypting)
						M(input, inputOffset, nonce, input, inputOffset);
					Array.Copy(input, inputOffset, packet, 0, packet.Length);
					TransformPacket(nonce, packet, output, outputOffset);
				}
				catch (Exception ex)
				{
					string message = "Packet " + (encrypting ? "encryption" : "decryption") + " failed: " + Jqo.B(ex);
					throw new Jqo(1015, message);
				}
				length = packet.Length;
				packet = null;
				return length;
			}
			return 0;
		}
		private void TransformPacket(byte[] nonce, byte[] source, byte[] output, int outputOffset)
		{
			int packetLength = source.Length;
			byte[] header = new byte[4];
			Array.Copy(source, 0, header, 0, header.Length);
			Array.Copy(source, 0, output, outputOffset, 4);
			outputOffset += 4;
			int tagLength = cipher.B() / 8;
			tt transform = null;
			byte[] body;
			if (encrypting)
			{
				cipher.k(header);
				cipher.Wf(nonce);
				transform = (tt) cipher.CreateEncryptor();
			}
			else
			{
				cipher.k(header);
				cipher.Wf(nonce);
				byte[] tag = new byte[tagLength];
				Array.Copy(source, packetLength - tagLength, tag, 0, tagLength);
				cipher.g(tag);
				transform = (tt) cipher.CreateDecryptor();
			}
			// The body lies between the header and the trailing tag-sized space, so the output
			// needs room for the whole packet.
			body = transform.TransformFinalBlock(source, 4, packetLength - 4 - tagLength);
			Array.Copy(body, 0, output, outputOffset, body.Length);
			if (encrypting)
			{
				byte[] computedTag = transform.e();
				Array.Copy(computedTag, 0, output, outputOffset + body.Length, computedTag.Length);
			}
			AsyncSshTransport.UZ(nonce);
		}
		public int E()
		{
			return packet == null ? 0 : packet.Length;
		}
		public bool P()
		{
			return true;
		}
		public bool j()
		{
			return true;
		}
		public int D()
		{
			return 16;
		}
		public int t()
		{
			return 16;
		}
		/// <summary>
		/// These block methods do nothing; packets go through G instead.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return 0;
		}
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			return null;
		}
		public bool CanReuseTransform
		{
			get
			{
				return P();
			}
		}
		public bool CanTransformMultipleBlocks
		{
			get
			{
				return j();
			}
		}
		public int InputBlockSize
		{
			get
			{
				return D();
			}
		}
		public int OutputBlockSize
		{
			get
			{
				return t();
			}
		}
		private void Dispose(bool disposing)
		{
			if (disposed)
				return;
			disposed = true;
		}
		~JCg()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
		}
	}
}
