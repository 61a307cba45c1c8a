using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// External secret key of the async OpenPGP code (JNr's externalKey, for keybox keyrings whose
	/// secret keys live in the private-keys-v1.d folder): one key file, a canonical S-expression
	/// "(private-key (rsa (n ..)(e ..)(d ..)(p ..)(q ..)(u ..)))" or "(protected-private-key ...)"
	/// whose secret values are sealed by "openpgp-s2k3-sha1-aes-cbc" (iterated and salted SHA-1 S2K,
	/// AES-128-CBC, and a SHA-1 check over the clear algorithm list). k / X read a file, M opens it
	/// with a passphrase, Y tells the algorithm (1 RSA, 2 DSA, 3 ECC, 4 ElGamal), j / w / L / n give
	/// its values, S takes a key object, E sets the passphrase it is sealed with, q writes the file
	/// and wL copies one. The static I opens the protected secret data of a version-4 secret-key
	/// packet (usage, cipher, S2K, IV, then the sealed values and their check), the reverse of
	/// JNr's EncryptSecret.
	/// </summary>
	internal sealed class JNq {
		private const string Protection = "openpgp-s2k3-sha1-aes-cbc";
		private const int S2KCount = 65536;
		// Public, then secret parameter names of each algorithm, in the order of the file.
		private static readonly Dictionary<string, string[][]> Layout = new Dictionary<string, string[][]> {
			{ "rsa", new[] { new[] { "n", "e" }, new[] { "d", "p", "q", "u" } } },
			{ "dsa", new[] { new[] { "p", "q", "g", "y" }, new[] { "x" } } },
			{ "elg", new[] { new[] { "p", "g", "y" }, new[] { "x" } } },
			{ "ecc", new[] { new[] { "curve", "flags", "q" }, new[] { "d" } } },
		};

		private string algorithm = "";
		private readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();
		private List<object> sealedPart;
		private byte[] fileData;
		private bool open;
		private string passphrase = "";

		public void k(string c) {
			JoP data = new JoP();
			Jiu.D(c, data);
			Load(data.t());
		}

		public async Task X(string c) {
			JoP data = new JoP();
			await Jiu.q(c, data);
			Load(data.t());
		}

		private void Load(byte[] data) {
			int offset = 0;
			List<object> top = Parse(data, ref offset) as List<object>;
			if (top == null || top.Count < 2 || !(top[1] is List<object>))
				throw new Jqo(105, "Invalid key file.");
			string kind = Text(top[0]);
			if (kind != "private-key" && kind != "protected-private-key")
				throw new Jqo(112, "Unsupported key file: " + kind + ".");
			List<object> key = (List<object>)top[1];
			algorithm = Text(key[0]);
			if (algorithm == "openpgp-elg" || algorithm == "elgamal") algorithm = "elg";
			if (algorithm == "ecdsa" || algorithm == "ecdh" || algorithm == "eddsa") algorithm = "ecc";
			if (!Layout.ContainsKey(algorithm)) throw new Jqo(109, "Unsupported public-key algorithm: " + algorithm + ".");
			values.Clear();
			sealedPart = null;
			for (int i = 1; i < key.Count; i++) {
				List<object> item = key[i] as List<object>;
				if (item == null || item.Count < 2) continue;
				string name = Text(item[0]);
				if (name == "protected") sealedPart = item;
				else if (item[1] is byte[]) values[name] = (byte[])item[1];
			}
			fileData = data;
			open = sealedPart == null;
			passphrase = "";
		}

		/// <summary>Opens the sealed secret values with the passphrase; a wrong one throws 122.</summary>
		public void M(string c) {
			passphrase = c ?? "";
			if (open) return;
			if (sealedPart.Count < 4 || Text(sealedPart[1]) != Protection)
				throw new Jqo(112, "Unsupported key protection: " + (sealedPart.Count > 1 ? Text(sealedPart[1]) : "") + ".");
			try {
				List<object> s2k = (List<object>)((List<object>)sealedPart[2])[0];
				byte[] iv = (byte[])((List<object>)sealedPart[2])[1];
				byte[] clear = Cipher(false, Key(c, (byte[])s2k[1], int.Parse(Text(s2k[2]))), iv, (byte[])sealedPart[3]);
				int offset = 0;
				List<object> inner = (List<object>)Parse(clear, ref offset);
				Dictionary<string, byte[]> opened = new Dictionary<string, byte[]>(values);
				foreach (List<object> item in (List<object>)inner[0]) opened[Text(item[0])] = (byte[])item[1];
				byte[] check = (byte[])((List<object>)inner[1])[2];
				if (!Equal(check, Check(opened))) throw new Jqo(122, Jiu.YP(122));
				foreach (KeyValuePair<string, byte[]> pair in opened) values[pair.Key] = pair.Value;
				open = true;
			} catch (Exception ex) {
				// a wrong passphrase gives junk that does not parse, or a check that differs
				throw new Jqo(ex, 122, Jiu.YP(122));
			}
		}

		/// <summary>The passphrase the key is sealed with when written; an empty one leaves it clear.</summary>
		public void E(string c) {
			passphrase = c ?? "";
		}

		public int Y() {
			switch (algorithm) {
				case "rsa": return 1;
				case "dsa": return 2;
				case "ecc": return 3;
				case "elg": return 4;
			}
			return 0;
		}

		public void j(ref RSAParameters c) {
			Org.BouncyCastle.Math.BigInteger d = Big("d"), p = Big("p"), q = Big("q");
			Org.BouncyCastle.Math.BigInteger one = Org.BouncyCastle.Math.BigInteger.One;
			c.Modulus = Value("n");
			c.Exponent = Value("e");
			c.D = d.ToByteArrayUnsigned();
			c.P = p.ToByteArrayUnsigned();
			c.Q = q.ToByteArrayUnsigned();
			c.DP = d.Mod(p.Subtract(one)).ToByteArrayUnsigned();
			c.DQ = d.Mod(q.Subtract(one)).ToByteArrayUnsigned();
			c.InverseQ = q.ModInverse(p).ToByteArrayUnsigned();
		}

		public void w(ref DSAParameters c) {
			c.P = Value("p");
			c.Q = Value("q");
			c.G = Value("g");
			c.Y = Value("y");
			c.X = Value("x");
		}

		public void n(ref gY c) {
			c.P = Value("p");
			c.G = Value("g");
			c.Y = Value("y");
			c.D = Value("x");
		}

		/// <summary>
		/// The EC key: on Ed25519 and Curve25519 the raw keys (q without its 0x40 prefix; the
		/// Curve25519 secret is stored big-endian in the file and kept little-endian in dbs), on
		/// the other curves the point's x and y and the scalar.
		/// </summary>
		public void L(ref dv c) {
			string curve = Text(Value("curve"));
			if (curve.StartsWith("NIST ", StringComparison.Ordinal)) curve = curve.Substring(5);
			c.I = dv.UO(curve);
			if (c.I < 0) throw new Jqo(109, "Unsupported curve: " + curve + ".");
			byte[] point = Value("q");
			int size = (point.Length - 1) / (c.I == 3 || c.I == 5 ? 1 : 2);
			byte[] secret = Fixed(Value("d"), c.I == 3 || c.I == 5 ? size : c.C());
			if (c.I == 3 || c.I == 5) {
				c.dbr = Part(point, 1, size);
				c.dbs = secret;
				if (c.I == 5) Array.Reverse(c.dbs);
				return;
			}
			c.A = Part(point, 1, size);
			c.dbq = Part(point, 1 + size, size);
			c.U = secret;
		}

		/// <summary>Takes the values of a key object (RSAParameters with InverseQ = P⁻¹ mod Q, DSAParameters, gY or dv).</summary>
		public void S(object c) {
			values.Clear();
			if (c is RSAParameters) {
				RSAParameters key = (RSAParameters)c;
				Set("rsa", "n", key.Modulus, "e", key.Exponent, "d", key.D, "p", key.P, "q", key.Q, "u", key.InverseQ);
			} else if (c is DSAParameters) {
				DSAParameters key = (DSAParameters)c;
				Set("dsa", "p", key.P, "q", key.Q, "g", key.G, "y", key.Y, "x", key.X);
			} else if (c is gY) {
				gY key = (gY)c;
				Set("elg", "p", key.P, "g", key.G, "y", key.Y, "x", key.D);
			} else if (c is dv) {
				dv key = (dv)c;
				bool raw = key.I == 3 || key.I == 5;
				string curve = key.I >= 0 && key.I <= 2 ? new[] { "NIST P-256", "NIST P-384", "NIST P-521" }[key.I] : dv.Ub(key.I);
				if (curve.StartsWith("Brainpool", StringComparison.Ordinal)) curve = "b" + curve.Substring(1);
				byte[] point = raw ? Join(new byte[] { 0x40 }, key.dbr) : Join(new byte[] { 4 }, Join(Fixed(key.A, key.C()), Fixed(key.dbq, key.C())));
				byte[] secret = (byte[])(raw ? key.dbs : key.U).Clone();
				if (key.I == 5) Array.Reverse(secret);
				Set("ecc", "curve", Encoding.ASCII.GetBytes(curve), "flags", Encoding.ASCII.GetBytes(key.I == 3 ? "eddsa" : key.I == 5 ? "djb-tweak" : ""), "q", point, "d", secret);
				if (values["flags"].Length == 0) values.Remove("flags");
			} else {
				throw new Jqo(109, "Unsupported key type.");
			}
			sealedPart = null;
			fileData = null;
			open = true;
		}

		private void Set(string name, params object[] pairs) {
			algorithm = name;
			for (int i = 0; i < pairs.Length; i += 2) values[(string)pairs[i]] = (byte[])pairs[i + 1];
		}

		/// <summary>Writes the key file: sealed under the passphrase set by M or E, clear without one; an unopened key as read.</summary>
		public void q(JoJ c) {
			if (!open) {
				c.g(fileData);
				return;
			}
			JoP output = new JoP();
			string[][] layout = Layout[algorithm];
			if (string.IsNullOrEmpty(passphrase)) {
				output.j("(11:private-key(");
				Atom(output, algorithm);
				foreach (string name in layout[0]) Pair(output, name);
				foreach (string name in layout[1]) Pair(output, name);
				output.j("))");
				c.g(output.t());
				return;
			}
			JoP clear = new JoP();
			clear.j("((");
			foreach (string name in layout[1]) Pair(clear, name);
			clear.j(")(4:hash4:sha1");
			Atom(clear, Check(values));
			clear.j("))");
			JoP padding = new JoP();
			Jiu.R(padding, (16 - clear.L() % 16) % 16);
			clear.w(padding.t());
			JoP salt = new JoP(), iv = new JoP();
			Jiu.R(salt, 8);
			Jiu.R(iv, 16);
			byte[] sealedData = Cipher(true, Key(passphrase, salt.t(), S2KCount), iv.t(), clear.t());
			output.j("(21:protected-private-key(");
			Atom(output, algorithm);
			foreach (string name in layout[0]) Pair(output, name);
			output.j("(9:protected");
			Atom(output, Protection);
			output.j("((4:sha1");
			Atom(output, salt.t());
			Atom(output, S2KCount.ToString());
			output.j(")");
			Atom(output, iv.t());
			output.j(")");
			Atom(output, sealedData);
			output.j(")(12:protected-at");
			Atom(output, DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss"));
			output.j(")))");
			c.g(output.t());
		}

		public void wL(JNq c) {
			algorithm = c.algorithm;
			values.Clear();
			foreach (KeyValuePair<string, byte[]> pair in c.values) values[pair.Key] = pair.Value;
			sealedPart = c.sealedPart;
			fileData = c.fileData;
			open = c.open;
			passphrase = c.passphrase;
		}

		/// <summary>
		/// Opens the secret data of a version-4 secret-key packet into plain (its MPIs). Usage 0 is
		/// clear; 254 and 255 take the key from the S2K specifier, other usages (the cipher id
		/// itself) from the MD5 of the passphrase. The data is the IV, then the CFB-encrypted values
		/// with a SHA-1 (usage 254) or a 16-bit checksum; a mismatch throws 122.
		/// </summary>
		public static void I(int c, int s, string l, JhM d, byte[] data, int length, JoP plain) {
			byte[] clear;
			if (s == 0) {
				clear = Part(data, 0, length);
			} else {
				JoJ key = new JoJ();
				if (s == 254 || s == 255) {
					d.a(key, l, Jiu.YB(c));
				} else {
					JoP pass = new JoP();
					Jiu.Jb(pass, l);
					xe hash = Jiu.P(1);
					Jiu.t(hash, pass.t(), pass.L());
					Jiu.M(hash, key);
				}
				int ivLength = Jiu.a(c) / 8;
				if (length < ivLength) throw new Jqo(122, Jiu.YP(122));
				xe cipher = Jiu.v(c, key.i(), Part(data, 0, ivLength), true, CipherMode.CFB, PaddingMode.None);
				clear = cipher.S(data, ivLength, length - ivLength, true);
			}
			int checkLength = s == 254 ? 20 : 2;
			if (clear.Length < checkLength) throw new Jqo(122, Jiu.YP(122));
			int bodyLength = clear.Length - checkLength;
			JoP check = new JoP();
			if (s == 254) {
				xe digest = Jiu.P(2);
				Jiu.t(digest, clear, bodyLength);
				Jiu.L(digest, check);
			} else {
				Jiu.g(clear, bodyLength, check);
			}
			if (!Equal(check.t(), Part(clear, bodyLength, checkLength))) throw new Jqo(122, Jiu.YP(122));
			plain.H();
			plain.B(clear, bodyLength);
		}

		// The SHA-1 check of the clear key: the canonical algorithm list with every parameter.
		private byte[] Check(Dictionary<string, byte[]> all) {
			JoP list = new JoP();
			list.j("(");
			Atom(list, algorithm);
			foreach (string[] names in Layout[algorithm])
				foreach (string name in names)
					if (all.ContainsKey(name)) Pair(list, name, all[name]);
			list.j(")");
			using (SHA1 sha1 = SHA1.Create()) return sha1.ComputeHash(list.t());
		}

		private static byte[] Key(string pass, byte[] salt, int count) {
			JhM s2k = new JhM();
			s2k.a(3, 2, count, salt, salt.Length);
			JoJ key = new JoJ();
			s2k.a(key, pass ?? "", 128);
			return key.i();
		}

		private static byte[] Cipher(bool encrypt, byte[] key, byte[] iv, byte[] data) {
			using (Aes aes = Aes.Create()) {
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv))
					return transform.TransformFinalBlock(data, 0, data.Length);
			}
		}

		// A canonical S-expression: "(" list ")", "len:bytes" atoms; display hints "[..]" are skipped.
		private static object Parse(byte[] data, ref int offset) {
			if (offset >= data.Length) throw new Jqo(105, "Invalid key file.");
			if (data[offset] == '(') {
				offset++;
				List<object> list = new List<object>();
				while (offset < data.Length && data[offset] != ')') {
					if (data[offset] == '[') {
						while (offset < data.Length && data[offset] != ']') offset++;
						offset++;
						continue;
					}
					list.Add(Parse(data, ref offset));
				}
				if (offset >= data.Length) throw new Jqo(105, "Invalid key file.");
				offset++;
				return list;
			}
			int length = 0, start = offset;
			while (offset < data.Length && data[offset] >= '0' && data[offset] <= '9') length = length * 10 + data[offset++] - '0';
			if (offset == start || offset >= data.Length || data[offset] != ':' || offset + 1 + length > data.Length)
				throw new Jqo(105, "Invalid key file.");
			offset++;
			byte[] atom = Part(data, offset, length);
			offset += length;
			return atom;
		}

		private void Pair(JoP output, string name) {
			if (values.ContainsKey(name)) Pair(output, name, values[name]);
		}

		// A number gets a leading zero when its top bit is set, as the key files hold them.
		private static void Pair(JoP output, string name, byte[] value) {
			output.j("(");
			Atom(output, name);
			bool number = name != "curve" && name != "flags";
			Atom(output, number && value.Length > 0 && value[0] >= 0x80 ? Join(new byte[] { 0 }, value) : value);
			output.j(")");
		}

		private static void Atom(JoP output, string text) {
			Atom(output, Encoding.UTF8.GetBytes(text));
		}

		private static void Atom(JoP output, byte[] value) {
			output.j(value.Length.ToString() + ":");
			output.w(value);
		}

		private byte[] Value(string name) {
			if (!open) throw new Jqo(122, Jiu.YP(122));
			if (!values.ContainsKey(name)) throw new Jqo(105, "The key file has no value \"" + name + "\".");
			byte[] value = values[name];
			int skip = 0;
			while (name != "curve" && name != "q" && skip < value.Length - 1 && value[skip] == 0) skip++;
			return Part(value, skip, value.Length - skip);
		}

		private Org.BouncyCastle.Math.BigInteger Big(string name) {
			return new Org.BouncyCastle.Math.BigInteger(1, Value(name));
		}

		private static string Text(object atom) {
			return atom is byte[] ? Encoding.UTF8.GetString((byte[])atom) : "";
		}

		private static bool Equal(byte[] a, byte[] b) {
			if (a.Length != b.Length) return false;
			int diff = 0;
			for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
			return diff == 0;
		}

		private static byte[] Part(byte[] data, int offset, int length) {
			byte[] part = new byte[length];
			Buffer.BlockCopy(data, offset, part, 0, length);
			return part;
		}

		private static byte[] Join(byte[] a, byte[] b) {
			byte[] joined = new byte[a.Length + b.Length];
			Buffer.BlockCopy(a, 0, joined, 0, a.Length);
			Buffer.BlockCopy(b, 0, joined, a.Length, b.Length);
			return joined;
		}

		// Left-pads (or trims leading zeros of) a big-endian number to size bytes.
		private static byte[] Fixed(byte[] value, int size) {
			if (value.Length == size) return value;
			if (value.Length > size) return Part(value, value.Length - size, size);
			byte[] padded = new byte[size];
			Buffer.BlockCopy(value, 0, padded, size - value.Length, value.Length);
			return padded;
		}
	}
}
