using System;

namespace alviVia
{
    /// <summary>
    /// The async engine's firewall settings (twin of the sync etK): the object the async components and their
    /// sockets pass around (DK/tE), and that a data connection takes a copy of. The platform HTTP client
    /// (hi.DoPlatformHttpMethod) reads its type, host, port and login; no async component sets them yet.
    /// </summary>
    internal sealed class hP : ICloneable
    {
        private bool autoDetect;
        private int firewallType;
        private string host = "";
        private int port;
        private string user = "";
        private string password = "";

        public hP()
        {
        }

        /// <summary>Whether the system's proxy settings are used (the platform HTTP client reads it).</summary>
        public bool E()
        {
            return autoDetect;
        }

        /// <summary>The firewall type (0 none; 1, 4 and 5 HTTP tunnels, plain, NTLM and Negotiate; the others SOCKS), its host, port, user and password.</summary>
        public int k()
        {
            return firewallType;
        }

        public string w()
        {
            return host;
        }

        public int n()
        {
            return port;
        }

        public string X()
        {
            return user;
        }

        public string L()
        {
            return password;
        }

        /// <summary>A copy for another connection, so a change to one does not reach the other.</summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
