/*
 * Encrypts and decrypts short data, such as an OpenPGP session key, with ElGamal under PKCS#1 v1.5
 * padding, holding one key that TQ sets. TA pads the data and encrypts it with the public part,
 * returning the ciphertext as two byte arrays. Tb joins two such arrays back into one block and
 * decrypts it with the private part.
 */
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BcBigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia
{
    /// <summary>
    /// ElGamal with PKCS#1 v1.5 padding, as OpenPGP session keys use it (JzP.cn("ElGamal")): TQ takes
    /// the key (ePx), TA encrypts into the two values, Tb decrypts them. BouncyCastle's
    /// ElGamalEngine does the arithmetic.
    /// </summary>
    internal sealed class ePg
    {
        /// <summary>
        /// Set by TQ. Group, TA and Tb all read it, so TQ must be called before either direction.
        /// </summary>
        private ePx key;

        public void TQ(ePx value)
        {
            key = value;
        }

        private ElGamalParameters Group()
        {
            // The prime p comes from key.t and the generator g from key.i. Both are read as
            // unsigned big-endian magnitudes, so a leading high bit does not make them negative.
            return new ElGamalParameters(new BcBigInteger(1, key.t), new BcBigInteger(1, key.i));
        }

        public byte[][] TA(byte[] data)
        {
            Pkcs1Encoding engine = new Pkcs1Encoding(new ElGamalEngine());
            // Encrypts to the public value in key.B, with a fresh SecureRandom for the ephemeral
            // exponent and the padding.
            engine.Init(true, new ParametersWithRandom(new ElGamalPublicKeyParameters(new BcBigInteger(1, key.B), Group()), new SecureRandom()));
            byte[] block = engine.ProcessBlock(data, 0, data.Length);
            // The engine's block holds the two values side by side, each widened to the byte
            // length of p, so splitting it in half separates them.
            int half = block.Length / 2;
            return new byte[][] { ewa.B(block, 0, half), ewa.B(block, half, half) };
        }

        public byte[] Tb(byte[][] values)
        {
            ElGamalParameters group = Group();
            Pkcs1Encoding engine = new Pkcs1Encoding(new ElGamalEngine());
            engine.Init(false, new ElGamalPrivateKeyParameters(new BcBigInteger(1, key.c), group));
            // Incoming values may be shorter than p's byte length, so each is right-aligned in its
            // half. With a 2048-bit p, size is 256, and a 255-byte first value is copied to offset
            // 1.
            int size = (group.P.BitLength + 7) / 8;
            byte[] block = new byte[2 * size];
            System.Array.Copy(values[0], 0, block, size - values[0].Length, values[0].Length);
            System.Array.Copy(values[1], 0, block, 2 * size - values[1].Length, values[1].Length);
            return engine.ProcessBlock(block, 0, block.Length);
        }
    }
}
