using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia
{
    /// <summary>
    /// AES-GCM decryption as a .NET transform (for CMS authenticated enveloped data): the whole ciphertext is
    /// decrypted and its tag checked by TransformFinalBlock, after Ae has given the nonce, the additional
    /// authenticated data and the tag. Handed on to BouncyCastle's GCM.
    /// </summary>
    internal abstract class ePr : ICryptoTransform
    {
        private readonly byte[] key;
        private byte[] nonce, aad, tag;
        private int tagBits = 128;

        protected ePr(byte[] key, byte[] nonce)
        {
            this.key = key;
            this.nonce = nonce;
        }

        /// <summary>Sets the nonce, the additional authenticated data and the expected tag (of tagBits bits).</summary>
        public void Ae(byte[] nonce, byte[] associatedData, byte[] tag, int tagBits)
        {
            if (nonce != null) this.nonce = nonce;
            aad = associatedData;
            this.tag = tag;
            this.tagBits = tagBits;
        }

        public int InputBlockSize { get { return 16; } }
        public int OutputBlockSize { get { return 16; } }
        public bool CanTransformMultipleBlocks { get { return true; } }
        public bool CanReuseTransform { get { return false; } }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            throw new NotSupportedException("AES-GCM is decrypted in one final block.");
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            GcmBlockCipher gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(false, new AeadParameters(new KeyParameter(key), tagBits, nonce, aad));
            byte[] input = new byte[inputCount + (tag == null ? 0 : tag.Length)];
            Buffer.BlockCopy(inputBuffer, inputOffset, input, 0, inputCount);
            if (tag != null) Buffer.BlockCopy(tag, 0, input, inputCount, tag.Length);
            byte[] output = new byte[gcm.GetOutputSize(input.Length)];
            int length = gcm.ProcessBytes(input, 0, input.Length, output, 0);
            length += gcm.DoFinal(output, length);
            if (length == output.Length) return output;
            byte[] result = new byte[length];
            Buffer.BlockCopy(output, 0, result, 0, length);
            return result;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>AES-GCM as a .NET symmetric algorithm for the S/MIME decryptor: Ay gives its transform (JvN.VYZ when FIPS mode is on, else JrB.VOX).</summary>
    internal sealed class Jrg : SymmetricAlgorithm
    {
        public Jrg()
        {
            LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.ECB;
            PaddingValue = PaddingMode.None;
        }

        public ICryptoTransform Ay(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
        {
            ePr transform = ewY.vdr ? (ePr)new JvN.VYZ(key, nonce) : new JrB.VOX(key, nonce);
            transform.Ae(nonce, associatedData, tag, 128);
            return transform;
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return Ay(rgbKey, rgbIV, null, null); }
        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { throw new NotSupportedException("AES-GCM encryption is not supported here."); }
        public override void GenerateIV() { IVValue = JzP.ci(12); }
        public override void GenerateKey() { KeyValue = JzP.ci(KeySizeValue / 8); }
    }

    /// <summary>The AES-GCM transforms of the S/MIME decryptor (JrB: the default provider).</summary>
    internal static class JrB
    {
        internal sealed class VOX : ePr
        {
            public VOX(byte[] key, byte[] nonce) : base(key, nonce) { }
        }
    }

    /// <summary>The AES-GCM transforms of the S/MIME decryptor in FIPS mode (JvN).</summary>
    internal static class JvN
    {
        internal sealed class VYZ : ePr
        {
            public VYZ(byte[] key, byte[] nonce) : base(key, nonce) { }
        }
    }
}
