using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia
{
    /// <summary>
    /// AES key wrap (RFC 3394), as the OpenPGP session-key packet and the AS4 message (ECDH key
    /// agreement) use it: n wraps length bytes of data from offset under the key-encryption key,
    /// i unwraps them (and throws when the integrity check fails). BouncyCastle's
    /// Rfc3394WrapEngine does the work.
    /// </summary>
    internal sealed class JrP
    {
        public JrP()
        {
        }

        public byte[] n(byte[] key, byte[] data, int offset, int length)
        {
            Rfc3394WrapEngine engine = new Rfc3394WrapEngine(new AesEngine());
            engine.Init(true, new KeyParameter(key));
            return engine.Wrap(data, offset, length);
        }

        public byte[] i(byte[] key, byte[] data, int offset, int length)
        {
            Rfc3394WrapEngine engine = new Rfc3394WrapEngine(new AesEngine());
            engine.Init(false, new KeyParameter(key));
            return engine.Unwrap(data, offset, length);
        }
    }
}
