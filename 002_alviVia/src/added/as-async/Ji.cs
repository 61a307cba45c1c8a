namespace alviVia
{
    /// <summary>The AES-GCM decrypting transforms of the S/MIME decryptor in FIPS mode (Ji.t).</summary>
    internal static class Ji
    {
        internal sealed class t : tt
        {
            public t(byte[] key, byte[] nonce, int tagBits) : base(false, key, nonce, tagBits) { }
        }
    }

    /// <summary>The AES-GCM decrypting transforms of the S/MIME decryptor (wK.ee: the default provider).</summary>
    internal static class wK
    {
        internal sealed class ee : tt
        {
            public ee(byte[] key, byte[] nonce, int tagBits) : base(false, key, nonce, tagBits) { }
        }
    }
}
