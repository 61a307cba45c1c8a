namespace alviVia
{
    /// <summary>
    /// The proxy settings of the sync HTTP client (etf.cz / RT), shared with the public Proxy wrapper. No sync
    /// engine reads a setting of it yet, so requests go straight to the server.
    /// </summary>
    internal sealed class eLi
    {
    }
}
