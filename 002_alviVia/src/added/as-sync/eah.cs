namespace alviVia
{
    /// <summary>
    /// Stand-in for the Windows CryptoAPI S/MIME helper that SyncSmimeEngine uses on Windows (ewY.P()) for system-store and
    /// EC certificates. That platform service is not rebuilt: every operation refuses, so SyncSmimeEngine's built-in engine
    /// does the work on every other platform.
    /// </summary>
    internal sealed class eah
    {
        public eah(SyncSmimeEngine owner)
        {
        }

        private static ewr Refused()
        {
            return new ewr(10220, "The Windows CryptoAPI S/MIME helper is not available on this platform.");
        }

        public void E() { throw Refused(); }
        public void X() { }
        public void j(BSi input, BSi output, Bha inHeaders, Bha outHeaders) { throw Refused(); }
        public void w(BSi input, BSi output, Bha inHeaders, Bha outHeaders) { throw Refused(); }
        public void L(BSi input, BSi output, Bha inHeaders, Bha outHeaders) { throw Refused(); }
        public void n(BSi input, BSi output, Bha inHeaders, Bha outHeaders) { throw Refused(); }
        public void k(BSi input, BSi output, Bha inHeaders, Bha outHeaders) { throw Refused(); }
        public void X(BSi input, BSi output, Bha inHeaders, Bha outHeaders) { throw Refused(); }
    }
}
