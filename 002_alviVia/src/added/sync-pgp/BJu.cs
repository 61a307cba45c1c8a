using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// External secret key of the sync OpenPGP code (BJo's imported key, for keybox keyrings whose
    /// secret keys live in the private-keys-v1.d folder); twin of the async JNq. One key file, a
    /// canonical S-expression "(private-key (rsa (n ..)(e ..)(d ..)(p ..)(q ..)(u ..)))" or
    /// "(protected-private-key ...)" whose secret values are sealed by "openpgp-s2k3-sha1-aes-cbc"
    /// (iterated and salted SHA-1 S2K, AES-128-CBC, and a SHA-1 check over the clear algorithm
    /// list). E reads a file, B opens it with a passphrase, j tells the algorithm (1 RSA, 2 DSA,
    /// 3 ECC, 4 ElGamal), k / P / H / u give its values, w copies one. The static j opens the
    /// protected secret data of a version-4 secret-key packet.
    /// </summary>
    internal sealed class BJu
    {
        private const string Protection = "openpgp-s2k3-sha1-aes-cbc";
        private static readonly Dictionary<string, string[][]> Layout = new Dictionary<string, string[][]>
        {
            { "rsa", new[] { new[] { "n", "e" }, new[] { "d", "p", "q", "u" } } },
            { "dsa", new[] { new[] { "p", "q", "g", "y" }, new[] { "x" } } },
            { "elg", new[] { new[] { "p", "g", "y" }, new[] { "x" } } },
            { "ecc", new[] { new[] { "curve", "flags", "q" }, new[] { "d" } } },
        };

        private string algorithm = "";
        private readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();
        private List<object> sealedPart;
        private bool open;

        /// <summary>Reads the key file at path.</summary>
        public void E(string path)
        {
            edM data = new edM();
            BBJ.R(path, data);
            byte[] bytes = data.Y();
            int offset = 0;
            List<object> top = Parse(bytes, ref offset) as List<object>;
            if (top == null || top.Count < 2 || !(top[1] is List<object>))
                throw new ewr(105, "Invalid key file.");
            string kind = Text(top[0]);
            if (kind != "private-key" && kind != "protected-private-key")
                throw new ewr(112, "Unsupported key file: " + kind + ".");
            List<object> key = (List<object>)top[1];
            algorithm = Text(key[0]);
            if (algorithm == "openpgp-elg" || algorithm == "elgamal") algorithm = "elg";
            if (algorithm == "ecdsa" || algorithm == "ecdh" || algorithm == "eddsa") algorithm = "ecc";
            if (!Layout.ContainsKey(algorithm)) throw new ewr(109, "Unsupported public-key algorithm: " + algorithm + ".");
            values.Clear();
            sealedPart = null;
            for (int i = 1; i < key.Count; i++)
            {
                List<object> item = key[i] as List<object>;
                if (item == null || item.Count < 2) continue;
                string name = Text(item[0]);
                if (name == "protected") sealedPart = item;
                else if (item[1] is byte[]) values[name] = (byte[])item[1];
            }
            open = sealedPart == null;
        }

        /// <summary>Opens the sealed secret values with the passphrase; a wrong one throws 122.</summary>
        public void B(string passphrase)
        {
            if (open) return;
            if (sealedPart.Count < 4 || Text(sealedPart[1]) != Protection)
                throw new ewr(112, "Unsupported key protection: " + (sealedPart.Count > 1 ? Text(sealedPart[1]) : "") + ".");
            try
            {
                List<object> s2k = (List<object>)((List<object>)sealedPart[2])[0];
                byte[] iv = (byte[])((List<object>)sealedPart[2])[1];
                byte[] clear = Decrypt(Key(passphrase, (byte[])s2k[1], int.Parse(Text(s2k[2]))), iv, (byte[])sealedPart[3]);
                int offset = 0;
                List<object> inner = (List<object>)Parse(clear, ref offset);
                Dictionary<string, byte[]> opened = new Dictionary<string, byte[]>(values);
                foreach (List<object> item in (List<object>)inner[0]) opened[Text(item[0])] = (byte[])item[1];
                byte[] check = (byte[])((List<object>)inner[1])[2];
                if (!Equal(check, Check(opened))) throw new ewr(122, BBJ.DU(122));
                foreach (KeyValuePair<string, byte[]> pair in opened) values[pair.Key] = pair.Value;
                open = true;
            }
            catch (Exception ex)
            {
                // a wrong passphrase gives junk that does not parse, or a check that differs
                throw new ewr(ex, 122, BBJ.DU(122));
            }
        }

        public int j()
        {
            switch (algorithm)
            {
                case "rsa": return 1;
                case "dsa": return 2;
                case "ecc": return 3;
                case "elg": return 4;
            }
            return 0;
        }

        public void k(ref RSAParameters key)
        {
            Org.BouncyCastle.Math.BigInteger d = Big("d"), p = Big("p"), q = Big("q");
            Org.BouncyCastle.Math.BigInteger one = Org.BouncyCastle.Math.BigInteger.One;
            key.Modulus = Value("n");
            key.Exponent = Value("e");
            key.D = d.ToByteArrayUnsigned();
            key.P = p.ToByteArrayUnsigned();
            key.Q = q.ToByteArrayUnsigned();
            key.DP = d.Mod(p.Subtract(one)).ToByteArrayUnsigned();
            key.DQ = d.Mod(q.Subtract(one)).ToByteArrayUnsigned();
            key.InverseQ = q.ModInverse(p).ToByteArrayUnsigned();
        }

        public void P(ref DSAParameters key)
        {
            key.P = Value("p");
            key.Q = Value("q");
            key.G = Value("g");
            key.Y = Value("y");
            key.X = Value("x");
        }

        public void u(ref ePx key)
        {
            key.t = Value("p");
            key.i = Value("g");
            key.B = Value("y");
            key.c = Value("x");
        }

        /// <summary>
        /// The EC key: on Ed25519 and Curve25519 the raw keys (q without its 0x40 prefix; the
        /// Curve25519 secret is stored big-endian in the file and kept little-endian), on the other
        /// curves the encoded point and the scalar.
        /// </summary>
        public void H(ref JzK key)
        {
            string curve = Text(Value("curve"));
            if (curve.StartsWith("NIST ", StringComparison.Ordinal)) curve = curve.Substring(5);
            key.uzs = Curve(curve);
            byte[] point = Value("q");
            if (key.fO())
            {
                key.W = Part(point, 1, point.Length - 1);
                key.uzr = Fixed(Value("d"), 32);
                if (key.L()) Array.Reverse(key.uzr);
                return;
            }
            key.o(point);
            key.H = Fixed(Value("d"), key.S());
        }

        public void w(BJu other)
        {
            algorithm = other.algorithm;
            values.Clear();
            foreach (KeyValuePair<string, byte[]> pair in other.values) values[pair.Key] = pair.Value;
            sealedPart = other.sealedPart;
            open = other.open;
        }

        private static int Curve(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "p-256": case "secp256r1": case "nistp256": return 0;
                case "p-384": case "secp384r1": case "nistp384": return 1;
                case "p-521": case "secp521r1": case "nistp521": return 2;
                case "ed25519": return 3;
                case "curve25519": case "cv25519": return 5;
                case "secp256k1": return 10;
                case "brainpoolp256r1": return 14;
                case "brainpoolp384r1": return 16;
                case "brainpoolp512r1": return 17;
            }
            throw new ewr(109, "Unsupported curve: " + name + ".");
        }

        /// <summary>
        /// Opens the secret data of a version-4 secret-key packet into plain (its MPIs). Usage 0 is
        /// clear; 254 and 255 take the key from the S2K specifier, other usages (the cipher id
        /// itself) from the MD5 of the passphrase. The data is the IV, then the CFB-encrypted
        /// values with a SHA-1 (usage 254) or a 16-bit checksum; a mismatch throws 122.
        /// </summary>
        public static void j(int cipherAlgorithm, int usage, string passphrase, BBd s2k, byte[] data, int length, edM plain)
        {
            byte[] clear;
            if (usage == 0)
            {
                clear = Part(data, 0, length);
            }
            else
            {
                edw key = new edw();
                if (usage == 254 || usage == 255)
                {
                    s2k.j(key, passphrase, BBJ.Dx(cipherAlgorithm));
                }
                else
                {
                    edM pass = new edM();
                    BBJ.k(pass, passphrase);
                    eJf hash = BBJ.j(1);
                    BBJ.P(hash, pass.Y(), pass.n());
                    BBJ.o(hash, key);
                }
                int ivLength = BBJ.E(cipherAlgorithm) / 8;
                if (length < ivLength) throw new ewr(122, BBJ.DU(122));
                eJf cipher = BBJ.j(cipherAlgorithm, key.Or(), Part(data, 0, ivLength), false, CipherMode.CFB, PaddingMode.None);
                clear = cipher.D(data, ivLength, length - ivLength, true);
            }
            int checkLength = usage == 254 ? 20 : 2;
            if (clear.Length < checkLength) throw new ewr(122, BBJ.DU(122));
            int bodyLength = clear.Length - checkLength;
            edM check = new edM();
            if (usage == 254)
            {
                eJf digest = BBJ.j(2);
                BBJ.P(digest, clear, bodyLength);
                BBJ.Y(digest, check);
            }
            else
            {
                BBJ.D(clear, bodyLength, check);
            }
            if (!Equal(check.Y(), Part(clear, bodyLength, checkLength))) throw new ewr(122, BBJ.DU(122));
            plain.k();
            plain.i(clear, bodyLength);
        }

        // The SHA-1 check of the clear key: the canonical algorithm list with every parameter.
        private byte[] Check(Dictionary<string, byte[]> all)
        {
            edM list = new edM();
            list.M("(");
            Atom(list, Encoding.UTF8.GetBytes(algorithm));
            foreach (string[] names in Layout[algorithm])
                foreach (string name in names)
                    if (all.ContainsKey(name)) Pair(list, name, all[name]);
            list.M(")");
            using (SHA1 sha1 = SHA1.Create()) return sha1.ComputeHash(list.Y(), 0, list.n());
        }

        private static byte[] Key(string passphrase, byte[] salt, int count)
        {
            BBd s2k = new BBd();
            s2k.by(3, 2, count, salt, salt.Length);
            edw key = new edw();
            s2k.j(key, passphrase ?? "", 128);
            return key.Or();
        }

        private static byte[] Decrypt(byte[] key, byte[] iv, byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform transform = aes.CreateDecryptor(key, iv))
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        // A canonical S-expression: "(" list ")", "len:bytes" atoms; display hints "[..]" are skipped.
        private static object Parse(byte[] data, ref int offset)
        {
            if (offset >= data.Length) throw new ewr(105, "Invalid key file.");
            if (data[offset] == '(')
            {
                offset++;
                List<object> list = new List<object>();
                while (offset < data.Length && data[offset] != ')')
                {
                    if (data[offset] == '[')
                    {
                        while (offset < data.Length && data[offset] != ']') offset++;
                        offset++;
                        continue;
                    }
                    list.Add(Parse(data, ref offset));
                }
                if (offset >= data.Length) throw new ewr(105, "Invalid key file.");
                offset++;
                return list;
            }
            int length = 0, start = offset;
            while (offset < data.Length && data[offset] >= '0' && data[offset] <= '9') length = length * 10 + data[offset++] - '0';
            if (offset == start || offset >= data.Length || data[offset] != ':' || offset + 1 + length > data.Length)
                throw new ewr(105, "Invalid key file.");
            offset++;
            byte[] atom = Part(data, offset, length);
            offset += length;
            return atom;
        }

        // A number gets a leading zero when its top bit is set, as the key files hold them.
        private static void Pair(edM output, string name, byte[] value)
        {
            output.M("(");
            Atom(output, Encoding.UTF8.GetBytes(name));
            bool number = name != "curve" && name != "flags";
            Atom(output, number && value.Length > 0 && value[0] >= 0x80 ? Join(new byte[] { 0 }, value) : value);
            output.M(")");
        }

        private static void Atom(edM output, byte[] value)
        {
            output.M(value.Length.ToString() + ":");
            output.a(value);
        }

        private byte[] Value(string name)
        {
            if (!open) throw new ewr(122, BBJ.DU(122));
            if (!values.ContainsKey(name)) throw new ewr(105, "The key file has no value \"" + name + "\".");
            byte[] value = values[name];
            int skip = 0;
            while (name != "curve" && name != "q" && skip < value.Length - 1 && value[skip] == 0) skip++;
            return Part(value, skip, value.Length - skip);
        }

        private Org.BouncyCastle.Math.BigInteger Big(string name)
        {
            return new Org.BouncyCastle.Math.BigInteger(1, Value(name));
        }

        private static string Text(object atom)
        {
            return atom is byte[] ? Encoding.UTF8.GetString((byte[])atom) : "";
        }

        private static bool Equal(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
            return diff == 0;
        }

        private static byte[] Part(byte[] data, int offset, int length)
        {
            byte[] part = new byte[length];
            Buffer.BlockCopy(data, offset, part, 0, length);
            return part;
        }

        private static byte[] Join(byte[] a, byte[] b)
        {
            byte[] joined = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, joined, 0, a.Length);
            Buffer.BlockCopy(b, 0, joined, a.Length, b.Length);
            return joined;
        }

        // Left-pads (or trims leading zeros of) a big-endian number to size bytes.
        private static byte[] Fixed(byte[] value, int size)
        {
            if (value.Length == size) return value;
            if (value.Length > size) return Part(value, value.Length - size, size);
            byte[] padded = new byte[size];
            Buffer.BlockCopy(value, 0, padded, size - value.Length, value.Length);
            return padded;
        }
    }
}
