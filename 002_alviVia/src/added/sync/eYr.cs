namespace alviVia
{
    /// <summary>
    /// Stand-in for the sync engines' Kerberos (GSSAPI) client, a sign-in service that is not
    /// rebuilt here: it only carries the two log hooks its subclass (etu) relays to an HTTP
    /// client's log, a log line (level, message, type) and a step of the exchange (direction,
    /// description). No Kerberos exchange takes place.
    /// </summary>
    internal class eYr
    {
        /// <summary>A client for the owner engine, under the engine's lock object (kept by no stand-in state).</summary>
        public eYr(object owner, object context)
        {
        }

        /// <summary>A log line of the exchange.</summary>
        public virtual void AZ(int level, string message, string logType)
        {
        }

        /// <summary>A step of the exchange (direction 0 out, 1 in).</summary>
        public virtual void Qx(int direction, string description)
        {
        }
    }
}
