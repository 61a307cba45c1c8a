namespace alviVia
{
    /// <summary>Members of the async HTTP client that the AS4 engines (JJw, AsyncAs4ClientEngine) override.</summary>
    internal partial class hi
    {
        /// <summary>Restores the client's defaults without waiting (X does it and the connection's as well); JJw's reset runs through it.</summary>
        protected internal virtual void Km()
        {
            Defaults();
        }

        /// <summary>The client's own defaults (Km, X).</summary>
        private void Defaults()
        {
            sv();
            T = "1.1";
            url = user = password = dsx = dsz = dte = dta = dtb = s = Q = dtc = Dg = z = y = bypassList = "";
            authScheme = followRedirects = 0;
            handleRedirects = true;
            dsh = dsi = dsj = dsk = false;
            duc = new Joi();
            dug = new uK();
        }

        /// <summary>The stream the next post (o) sends.</summary>
        public System.Threading.Tasks.Task Ga(JaJ data)
        {
            return w(data);
        }

        /// <summary>The data a request posts when no stream is set (gL).</summary>
        public byte[] sn()
        {
            return dtz;
        }

        /// <summary>A cookie the server set (name, value, expires, domain, path, secure); engines override it.</summary>
        public virtual void b(string name, string value, string expires, string domain, string path, bool secure)
        {
        }
    }
}
