namespace alviVia
{
    /// <summary>
    /// The owner the async AS1 and AS3 engines hand to the AS2 engine they build on (AsyncAs2SenderEngine, AsyncAs2ReceiverEngine): it takes the SSL
    /// events and drops them, so the base fires no component events of its own (the twin of the sync Bwt).
    /// </summary>
    internal sealed class JJM : ae
    {
        public void FireSSLStatus(string message) { }

        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
    }
}
