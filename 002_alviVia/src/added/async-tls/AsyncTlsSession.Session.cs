using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>AsyncTlsSession is a TLS session over a stream (client or server side); TlsEngine is its base and hands each handshake message to AsyncTlsSession's dispatch.</summary>
	internal sealed partial class AsyncTlsSession : TlsEngine {
		public AsyncTlsSession(Stream stream, bool client) : base(stream, client) {
		}

		protected override Task Handshake(Kf message) {
			return ProcessHandshakeMessage(message);
		}
	}
}
