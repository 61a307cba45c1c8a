using System.Net.Sockets;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Base of a connection that a server engine (Sr) accepted: its connection id (V) and its
	/// server, which hears when the connection closes and drops it from its connections.
	/// </summary>
	internal class Ku : AsyncTcpConnection {
		private readonly string connectionId;
		private readonly Sr server;

		public Ku(object owner, Socket socket, object userState, string connectionId) : base(owner, socket, userState) {
			this.connectionId = connectionId;
			server = owner as Sr;
		}

		/// <summary>The connection id the server gave this connection.</summary>
		public new string V() {
			return connectionId;
		}

		/// <summary>The connection is closed: released, then reported to the server (its Disconnected event).</summary>
		public override async Task W(int code, string description) {
			await base.W(code, description).ConfigureAwait(false);
			if (server != null) await server.Closed(connectionId, code, description).ConfigureAwait(false);
		}
	}
}
