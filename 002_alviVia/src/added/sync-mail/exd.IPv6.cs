using System.Net;
using System.Net.Sockets;

namespace alviVia
{
    /// <summary>UseIPv6 of the sync clients (the SMTP and POP ones): a host name is connected to by its IPv6 address when it has one.</summary>
    internal partial class exd
    {
        private bool useIPv6;

        public bool EO() { return useIPv6; }

        public void ng(bool value) { useIPv6 = value; }

        /// <summary>The IPv6 address to connect to host by (null: connect by name, as without UseIPv6).</summary>
        private IPAddress V6(string host)
        {
            if (!useIPv6) return null;
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(host))
                {
                    if (address.AddressFamily == AddressFamily.InterNetworkV6) return address;
                }
            }
            catch (SocketException)
            {
            }
            return null;
        }
    }
}
