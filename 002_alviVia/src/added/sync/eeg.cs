using System.Security.Cryptography;

namespace alviVia
{
    /// <summary>
    /// The older password-based key derivation of the sync engine's cipher component (PBKDF1 as
    /// the .NET PasswordDeriveBytes class extends it): salt, hash name and password are set, then
    /// the key and the IV are drawn one after the other. The .NET class does the work.
    /// </summary>
    internal sealed class eeg
    {
        private byte[] salt = new byte[0];
        private string hashName = "SHA1";
        private string password = "";

        /// <summary>Sets the salt.</summary>
        public void a(byte[] value)
        {
            salt = value ?? new byte[0];
        }

        /// <summary>Sets the hash by name (SHA1, MD5, ...).</summary>
        public void k(string value)
        {
            hashName = value;
        }

        /// <summary>Sets the password.</summary>
        public void P(string value)
        {
            password = value ?? "";
        }

        /// <summary>Fills key and then iv with bytes derived in the given number of iterations.</summary>
        public void k(int iterations, byte[] key, byte[] iv)
        {
            using (PasswordDeriveBytes kdf = new PasswordDeriveBytes(password, salt, hashName, iterations))
            {
                byte[] k = kdf.GetBytes(key.Length);
                System.Buffer.BlockCopy(k, 0, key, 0, key.Length);
                byte[] v = kdf.GetBytes(iv.Length);
                System.Buffer.BlockCopy(v, 0, iv, 0, iv.Length);
            }
        }
    }
}
