using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The client settings of AsyncTcpConnection that the components hand through: the firewall (DK / tE), a
	/// server certificate accepted whatever its chain says (bb / bZ: SSLAcceptServerCert), the
	/// client certificate (bA / As: SSLCert), the certificate the server showed on the last connection (Ab), the socket buffer
	/// size (Hr) and DoEvents (m).
	/// </summary>
	internal partial class AsyncTcpConnection {
		private hP firewall;
		private No clientCert;
		private No acceptedCert;
		private No serverCert;

		/// <summary>The firewall settings.</summary>
		public hP tE() {
			return firewall;
		}

		/// <summary>Sets the firewall settings.</summary>
		public void DK(hP value) {
			firewall = value;
		}

		/// <summary>The server certificate accepted even when its chain does not check out.</summary>
		public virtual No bZ() {
			return acceptedCert;
		}

		/// <summary>Sets the server certificate accepted even when its chain does not check out.</summary>
		public virtual void bb(No value) {
			acceptedCert = value;
		}

		/// <summary>The client certificate.</summary>
		public virtual No As() {
			return clientCert;
		}

		/// <summary>Sets the client certificate.</summary>
		public virtual void bA(No value) {
			clientCert = value;
		}

		/// <summary>The client certificate (with its private key) for the TLS handshake.</summary>
		private X509CertificateCollection ClientCertificates() {
			X509CertificateCollection own = new X509CertificateCollection();
			if (clientCert != null && clientCert.X509() != null) own.Add(clientCert.X509());
			return own;
		}

		/// <summary>The certificate the server showed on the last TLS connection (null before one).</summary>
		public virtual No Ab() {
			return serverCert;
		}

		/// <summary>The socket's send and receive buffer size (0: the system's).</summary>
		public int Hr() {
			return bufferSize;
		}

		private bool useIPv6;

		/// <summary>Whether a host name is connected to by its IPv6 address when it has one (UseIPv6).</summary>
		public bool FH() {
			return useIPv6;
		}

		/// <summary>Sets whether a host name is connected to by its IPv6 address when it has one.</summary>
		public void QI(bool value) {
			useIPv6 = value;
		}

		/// <summary>The address of a host to connect to: its first, or with UseIPv6 its first IPv6 one.</summary>
		private IPAddress Pick(IPAddress[] addresses) {
			if (useIPv6) {
				foreach (IPAddress address in addresses) {
					if (address.AddressFamily == AddressFamily.InterNetworkV6) return address;
				}
			}
			return addresses[0];
		}

		/// <summary>Processes pending events once (DoEvents): one step of the pump (cT).</summary>
		public virtual Task m() {
			return cT(0);
		}

		private bool Accepted(X509Certificate certificate) {
			if (acceptedCert == null || certificate == null) return false;
			return JqY.Qr(acceptedCert.M(), certificate.GetRawCertData());
		}
	}
}
