using System.Security.Cryptography;

namespace alviVia
{
    /// <summary>
    /// An RSA key slot of the async RSA component (er): the main, recipient and signer keys. It holds
    /// the key's parameters (empty until a key is set or generated) and the KeyFormat setting, which the
    /// component applies to all three slots.
    /// </summary>
    internal class Jxa
    {
        private RSAParameters parameters;
        private bool set;
        private int format;

        /// <summary>Whether no key is held.</summary>
        public bool ly()
        {
            return !set;
        }

        /// <summary>Drops the key; the format stays.</summary>
        public void lI()
        {
            parameters = default(RSAParameters);
            set = false;
        }

        /// <summary>The KeyFormat setting.</summary>
        public int lK()
        {
            return format;
        }

        /// <summary>Sets the KeyFormat setting.</summary>
        public void k(int value)
        {
            format = value;
        }

        /// <summary>Holds the given key.</summary>
        public void u(RSAParameters value)
        {
            parameters = value;
            set = value.Modulus != null && value.Modulus.Length > 0;
        }

        /// <summary>Copies the held key into the given parameters.</summary>
        public void E(ref RSAParameters value)
        {
            value = parameters;
        }
    }
}
