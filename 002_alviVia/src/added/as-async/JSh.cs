namespace alviVia
{
    /// <summary>
    /// Stand-in for the Windows CryptoAPI S/MIME helper that AsyncSmimeEngine uses on Windows (JY.H()) for system-store and EC
    /// certificates (the twin of the sync eah). That platform service is not rebuilt: every operation refuses, so
    /// AsyncSmimeEngine's built-in engine does the work on every other platform.
    /// </summary>
    internal sealed class JSh
    {
        public JSh(AsyncSmimeEngine owner)
        {
        }

        private static Jqo Refused()
        {
            return new Jqo(10220, "The Windows CryptoAPI S/MIME helper is not available on this platform.");
        }

        public void S() { throw Refused(); }
        public void i() { }
        public void n(JaJ input, JaJ output, Joi inHeaders, Joi outHeaders) { throw Refused(); }
        public void i(JaJ input, JaJ output, Joi inHeaders, Joi outHeaders) { throw Refused(); }
        public void E(JaJ input, JaJ output, Joi inHeaders, Joi outHeaders) { throw Refused(); }
        public void S(JaJ input, JaJ output, Joi inHeaders, Joi outHeaders) { throw Refused(); }
        public void j(JaJ input, JaJ output, Joi inHeaders, Joi outHeaders) { throw Refused(); }
        public void a(JaJ input, JaJ output, Joi inHeaders, Joi outHeaders) { throw Refused(); }
    }
}
