using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// AsyncTcpConnection members the SSH engines (AsyncSshTransport, AsyncSshClient) override: v() lets go of the owner the engine reports
	/// to, r(bool) opens or closes the connection (engines with a session handshake override it).
	/// </summary>
	internal partial class AsyncTcpConnection {
		/// <summary>Forgets the owner (the component) the engine reports to.</summary>
		public virtual void v() {
			owner = null;
		}

		/// <summary>Connects (true) or disconnects (false).</summary>
		public virtual Task r(bool connect) {
			return d(connect, false);
		}
	}
}
