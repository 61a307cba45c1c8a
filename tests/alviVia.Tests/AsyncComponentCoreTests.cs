using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async engine bases (src/added/async), driven through the first commit's
	/// MLLP server engine (AsyncMllpServerEngine, with its connection JBY) as the Mllpserver component joins it:
	/// listening, accepting, framing, the commit acknowledgement, the receive timeout run by the
	/// pump, and closing a connection by id.
	/// </summary>
	public class AsyncComponentCoreTests {
		/// <summary>The component side of the server engine: records what the engine reports.</summary>
		internal sealed class Owner : Jgg {
			public readonly List<string> Events = new List<string>();
			public readonly List<byte> Received = new List<byte>();
			public readonly List<int> Errors = new List<int>();
			public bool Accept = true;

			private void Add(string e) { lock (Events) Events.Add(e); }
			public bool Has(string e) { lock (Events) return Events.Contains(e); }

			public void FireConnected(string connectionId, int statusCode, string description) { Add("connected " + connectionId); }
			public void FireConnectionRequest(string address, int port, bool[] accept) { accept[0] = Accept; Add("request"); }
			public void FireDisconnected(string connectionId, int statusCode, string description) { Add("disconnected " + connectionId); }
			public void FireError(string connectionId, int errorCode, string description) { lock (Errors) Errors.Add(errorCode); }
			public void FireEndTransfer(string connectionId) { Add("end"); }
			public void FireStartTransfer(string connectionId) { Add("start"); }
			public void FireTransfer(string connectionId, long bytesTransferred, byte[] text) { lock (Received) Received.AddRange(text); }
			public void FireLog(string connectionId, int logLevel, string message, string logType) { }
			public void FireAckIn(string connectionId, bool accepted) { }
			public void FireAckOut(string connectionId, bool[] accept) { Add("ackout " + accept[0]); }
			public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
			public void FireSSLStatus(string connectionId, string message) { }
			public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) { }
		}

		private static async Task<AsyncMllpServerEngine> Listen(Owner owner) {
			AsyncMllpServerEngine server = new AsyncMllpServerEngine(owner, new object());
			server.bK("127.0.0.1");
			server.bI(0);
			await ((Sr)server).g();
			Assert.True(server.i());
			return server;
		}

		private static void WaitFor(Func<bool> condition) {
			for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(10);
			Assert.True(condition());
		}

		private static byte[] Read(NetworkStream stream, int count) {
			byte[] data = new byte[count];
			stream.ReadTimeout = 5000;
			for (int read = 0; read < count;) read += stream.Read(data, read, count - read);
			return data;
		}

		[Fact]
		public async Task MllpServerReceivesAFrameAndAcknowledgesIt() {
			Owner owner = new Owner();
			AsyncMllpServerEngine server = await Listen(owner);
			using (TcpClient client = new TcpClient("127.0.0.1", server.AK())) {
				NetworkStream stream = client.GetStream();
				WaitFor(() => owner.Has("connected 1"));
				JBY connection = (JBY)server.gk("1");
				byte[] message = Encoding.ASCII.GetBytes("MSH|^~\\&|A|B\r");
				// The frame comes in two reads: the start byte and half the message, then the rest.
				stream.Write(new byte[] { 11 }, 0, 1);
				stream.Write(message, 0, 6);
				stream.Flush();
				Thread.Sleep(50);
				stream.Write(message, 6, message.Length - 6);
				stream.Write(new byte[] { 28, 13 }, 0, 2);
				Assert.Equal(new byte[] { 11, 6, 28, 13 }, Read(stream, 4));
				Assert.Equal(message, connection.eK());
				lock (owner.Received) Assert.Equal(message, owner.Received.ToArray());
				Assert.True(owner.Has("start") && owner.Has("end") && owner.Has("ackout True"));
			}
			WaitFor(() => owner.Has("disconnected 1"));
			Assert.Null(server.gk("1"));
			await server.S();
			Assert.False(server.i());
		}

		[Fact]
		public async Task MllpServerRulesOnBadFramesTimeoutsAndConnections() {
			Owner owner = new Owner();
			AsyncMllpServerEngine server = await Listen(owner);
			await server.U("ReceiveTimeout=1");
			using (TcpClient client = new TcpClient("127.0.0.1", server.AK())) {
				NetworkStream stream = client.GetStream();
				WaitFor(() => owner.Has("connected 1"));
				// No EOL after the end block: the message is delivered but answered with a NAK (671).
				stream.Write(new byte[] { 11, 65, 66, 67, 68, 28, 10 }, 0, 7);
				Assert.Equal(new byte[] { 11, 21, 28, 13 }, Read(stream, 4));
				Assert.True(owner.Has("ackout False"));
				// A frame left unfinished past ReceiveTimeout is dropped when the pump next runs.
				stream.Write(new byte[] { 11, 65, 66, 67, 68, 69 }, 0, 6);
				WaitFor(() => ((JBY)server.gk("1")).el() > 0);
				owner.Errors.Clear();
				Thread.Sleep(1100);
				await server.m();
				Assert.Contains(671, owner.Errors);
				Assert.Equal(-1L, ((JBY)server.gk("1")).el());
				// Closing by id reports the disconnection; an unknown id is refused.
				await ((Sr)server).R("1");
				WaitFor(() => owner.Has("disconnected 1"));
				Assert.Equal(0, stream.Read(new byte[1], 0, 1));
				Jqo error = await Assert.ThrowsAsync<Jqo>(() => ((Sr)server).R("1"));
				Assert.Equal(126, error.n());
			}
			// A refused connection request closes the socket before any connection is made.
			owner.Accept = false;
			using (TcpClient refused = new TcpClient("127.0.0.1", server.AK())) {
				WaitFor(() => owner.Events.FindAll(e => e == "request").Count == 2);
				refused.GetStream().ReadTimeout = 5000;
				Assert.Equal(0, refused.GetStream().Read(new byte[1], 0, 1));
				Assert.Empty(server.vv());
			}
			await server.U();
			Assert.False(server.i());
		}
	}
}
