namespace alviVia
{
    /// <summary>
    /// The TLS events every sync component that talks to a server hears (twin of the async ae):
    /// the status of the TLS handshake, and the server's certificate, accepted when accept[0] is
    /// set. Each derived interface adds its component's own callbacks.
    /// </summary>
    internal interface eNw
    {
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
