using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// The output of one WinZip AES encrypted zip entry, over the archive's output: the salt and the
	/// password verifier first, then the data encrypted (AES in counter mode, the key made from the
	/// password with PBKDF2-SHA1), and o (w) adds the 10-byte HMAC-SHA1 of it and gives the archive's
	/// output back; a is what the encryption added to the size. The .NET classes do the work.
	/// </summary>
	internal sealed class Jqg : JqK
	{
		private readonly JqK inner;
		private readonly Ctr cipher;
		private readonly HMACSHA1 mac;
		private readonly int saltLength;

		public Jqg(JqK inner, int strength, byte[] password, JuM settings)
		{
			this.inner = inner;
			saltLength = 4 + 4 * strength;
			byte[] salt = settings.shared && settings.f != null && settings.f.Length == saltLength ? settings.f : null;
			if (salt == null)
			{
				salt = new byte[saltLength];
				using (RandomNumberGenerator random = RandomNumberGenerator.Create()) random.GetBytes(salt);
				if (settings.shared) settings.f = salt;
			}
			string keyOf = Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(password);
			byte[] keys = settings.shared && keyOf == settings.keyOf ? settings.keys : Keys(password, salt, strength);
			settings.keys = keys;
			settings.keyOf = keyOf;
			int keyLength = 8 + 8 * strength;
			cipher = new Ctr(Part(keys, 0, keyLength));
			mac = new HMACSHA1(Part(keys, keyLength, keyLength));
			inner.AN(salt, 0, salt.Length);
			inner.AN(keys, 2 * keyLength, 2);
		}

		/// <summary>The encryption key, the authentication key and the 2-byte password verifier, in that order.</summary>
		internal static byte[] Keys(byte[] password, byte[] salt, int strength)
		{
			using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, 1000))
				return pbkdf2.GetBytes(2 * (8 + 8 * strength) + 2);
		}

		internal static byte[] Part(byte[] data, int offset, int count)
		{
			byte[] part = new byte[count];
			Array.Copy(data, offset, part, 0, count);
			return part;
		}

		private byte[] Encrypt(byte[] buffer, int offset, int count)
		{
			byte[] data = Part(buffer, offset, count);
			cipher.Apply(data, 0, count);
			mac.TransformBlock(data, 0, count, null, 0);
			return data;
		}

		public void AN(byte[] buffer, int offset, int count)
		{
			inner.AN(Encrypt(buffer, offset, count), 0, count);
		}

		public Task Am(byte[] buffer, int offset, int count)
		{
			return inner.Am(Encrypt(buffer, offset, count), 0, count);
		}

		public void mb(int value)
		{
			AN(new[] { (byte)value }, 0, 1);
		}

		private byte[] Code()
		{
			mac.TransformFinalBlock(new byte[0], 0, 0);
			return Part(mac.Hash, 0, 10);
		}

		/// <summary>Writes the authentication code and gives the archive's output back.</summary>
		public JqK o()
		{
			inner.AN(Code(), 0, 10);
			return inner;
		}

		public async Task<JqK> w()
		{
			await inner.Am(Code(), 0, 10);
			return inner;
		}

		/// <summary>The bytes the encryption adds: salt, verifier and authentication code.</summary>
		public long a()
		{
			return saltLength + 2 + 10;
		}

		public void mc(bool flag) { inner.mc(flag); }
		public void mT() { inner.mT(); }
		public Task mO() { return inner.mO(); }
		public void mv() { inner.mv(); }
		public void mA(string text) { inner.mA(text); }
		public bool mW(string text) { return inner.mW(text); }
		public void mU() { inner.mU(); }
		public bool md() { return inner.md(); }

		/// <summary>AES in the counter mode of WinZip AES: a little-endian block counter from 1.</summary>
		internal sealed class Ctr
		{
			private readonly ICryptoTransform aes;
			private readonly byte[] counter = new byte[16];
			private readonly byte[] stream = new byte[16];
			private int used = 16;

			public Ctr(byte[] key)
			{
				Aes algorithm = Aes.Create();
				algorithm.Mode = CipherMode.ECB;
				algorithm.Padding = PaddingMode.None;
				aes = algorithm.CreateEncryptor(key, null);
			}

			public void Apply(byte[] data, int offset, int count)
			{
				for (int i = offset; i < offset + count; i++)
				{
					if (used == 16)
					{
						for (int n = 0; n < 16 && ++counter[n] == 0; n++) { }
						aes.TransformBlock(counter, 0, 16, stream, 0);
						used = 0;
					}
					data[i] ^= stream[used++];
				}
			}
		}
	}
}
