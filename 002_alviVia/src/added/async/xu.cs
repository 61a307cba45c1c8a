using System;
using System.IO;
using System.Security.Cryptography;

namespace alviVia
{
    /// <summary>
    /// Password key derivation without HMAC (the cipher's PBKDF1 path): the OpenSSL form that PBKDF1
    /// grows into when key and IV together are longer than one hash, D_i = H^count(D_(i-1) || password
    /// || salt), the pieces joined until the key and then the IV are filled. g sets the salt, n the
    /// hash name, S the password, M derives. The hashes are handed on to .NET.
    /// </summary>
    internal class xu
    {
        private byte[] salt = new byte[0];
        private string hashName = "SHA1";
        private byte[] password = new byte[0];

        /// <summary>Sets the salt.</summary>
        public void g(byte[] value)
        {
            salt = value ?? new byte[0];
        }

        /// <summary>Sets the hash by name (MD5, SHA1, SHA256, SHA384, SHA512); an "HMAC"-less or "PBKDF1-" prefix is dropped.</summary>
        public void n(string name)
        {
            string n = (name ?? "").ToUpperInvariant().Replace("PBKDF1", "").Replace("-", "").Replace("_", "").Trim();
            hashName = n.Length == 0 ? "SHA1" : n;
            Create().Dispose();
        }

        /// <summary>Sets the password (text, one byte per char).</summary>
        public void S(string value)
        {
            password = JqY.Ux(value ?? "");
        }

        private HashAlgorithm Create()
        {
            switch (hashName)
            {
                case "MD5": return MD5.Create();
                case "SHA1": case "SHA": return SHA1.Create();
                case "SHA256": return SHA256.Create();
                case "SHA384": return SHA384.Create();
                case "SHA512": return SHA512.Create();
                default: throw new Jqo(101, "Unsupported key derivation hash: " + hashName + ".");
            }
        }

        /// <summary>Fills key and then iv with derived bytes, each hash round repeated iterations times.</summary>
        public void M(int iterations, byte[] key, byte[] iv)
        {
            int needed = key.Length + (iv == null ? 0 : iv.Length);
            MemoryStream derived = new MemoryStream();
            byte[] previous = new byte[0];
            using (HashAlgorithm hash = Create())
            {
                while (derived.Length < needed)
                {
                    byte[] input = new byte[previous.Length + password.Length + salt.Length];
                    Array.Copy(previous, 0, input, 0, previous.Length);
                    Array.Copy(password, 0, input, previous.Length, password.Length);
                    Array.Copy(salt, 0, input, previous.Length + password.Length, salt.Length);
                    byte[] d = hash.ComputeHash(input);
                    for (int i = 1; i < iterations; i++) d = hash.ComputeHash(d);
                    derived.Write(d, 0, d.Length);
                    previous = d;
                }
            }
            byte[] all = derived.ToArray();
            Array.Copy(all, 0, key, 0, key.Length);
            if (iv != null) Array.Copy(all, key.Length, iv, 0, iv.Length);
        }
    }
}
