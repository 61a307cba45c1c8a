using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The client side of the async connection base (AsyncTcpConnection, src/added/async), driven through the
	/// first commit's MLLP client engine (AsyncMllpClientEngine) as the Mllpclient component joins it, against a
	/// peer on 127.0.0.1: connecting to the remote host and port, sending a frame and waiting for
	/// the commit acknowledgement, a negative one, and sending while not connected.
	/// </summary>
	public class AsyncNetworkTests {
		/// <summary>The component side of the client engine: records what the engine reports.</summary>
		internal sealed class Owner : Jgd {
			public readonly List<string> Events = new List<string>();

			private void Add(string e) { lock (Events) Events.Add(e); }
			public bool Has(string e) { lock (Events) return Events.Contains(e); }

			public void FireConnected(int statusCode, string description) { Add("connected " + statusCode); }
			public void FireDisconnected(int statusCode, string description) { Add("disconnected"); }
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Add("status " + connectionEvent); }
			public void FireError(int errorCode, string description) { Add("error " + errorCode); }
			public void FireLog(int logLevel, string message, string logType) { }
			public void FireAckIn(bool accepted) { Add("ackin " + accepted); }
			public void FireAckOut(bool[] accept) { }
			public void FireEndTransfer() { }
			public void FireStartTransfer() { }
			public void FireTransfer(long bytesTransferred, byte[] text) { }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
		}

		/// <summary>
		/// A peer that answers each frame it reads (up to end block and CR) with the next reply
		/// byte, keeping the frames; it runs off the test's context with asynchronous reads.
		/// </summary>
		private static Task<List<byte[]>> Peer(TcpListener listener, params byte[] replies) {
			return Task.Run(async () => {
				List<byte[]> frames = new List<byte[]>();
				using (TcpClient client = await listener.AcceptTcpClientAsync()) {
					NetworkStream stream = client.GetStream();
					byte[] one = new byte[1];
					foreach (byte reply in replies) {
						MemoryStream frame = new MemoryStream();
						while (await stream.ReadAsync(one, 0, 1) > 0) {
							frame.WriteByte(one[0]);
							byte[] sofar = frame.ToArray();
							if (sofar.Length >= 2 && sofar[sofar.Length - 2] == 28 && sofar[sofar.Length - 1] == 13) break;
						}
						frames.Add(frame.ToArray());
						await stream.WriteAsync(new byte[] { 11, reply, 28, 13 }, 0, 4);
					}
				}
				return frames;
			});
		}

		/// <summary>Waits (up to 5 s) for the owner to hear an event, which the engine may report just after its call returns.</summary>
		private static async Task Heard(Owner owner, string e) {
			for (int i = 0; i < 500 && !owner.Has(e); i++) await Task.Delay(10);
			Assert.True(owner.Has(e), e);
		}

		private static async Task Within(Task task) {
			Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
			await task;
		}

		[Fact]
		public async Task MllpClientConnectsSendsAFrameAndWaitsForTheCommitAcknowledgement() {
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try {
				Task<List<byte[]>> peer = Peer(listener, 6, 21);
				Owner owner = new Owner();
				AsyncMllpClientEngine client = new AsyncMllpClientEngine(owner, new object());
				client.by("127.0.0.1");
				client.Dz(((IPEndPoint)listener.LocalEndpoint).Port);
				await client.d(true, false);
				Assert.True(client.Ay() && ((AsyncTcpConnection)client).t());
				Assert.True(owner.Has("connected 0") && owner.Has("status Connected"));

				byte[] message = Encoding.ASCII.GetBytes("MSH|^~\\&|A|B\r");
				client.k(message);
				await Within(client.k());
				await Heard(owner, "ackin True");
				// A negative acknowledgement ends the send with error 670.
				Jqo nak = await Assert.ThrowsAsync<Jqo>(() => Within(client.k()));
				Assert.Equal(670, nak.n());
				await Heard(owner, "ackin False");

				await Within(peer);
				List<byte[]> frames = peer.Result;
				List<byte> expected = new List<byte> { 11 };
				expected.AddRange(message);
				expected.AddRange(new byte[] { 28, 13 });
				Assert.Equal(expected.ToArray(), frames[0]);
				// The peer closed: the connection ends and is reported.
				await Heard(owner, "disconnected");
				Assert.False(client.Ay());
				Jqo closed = await Assert.ThrowsAsync<Jqo>(() => client.k());
				Assert.Equal(1117, closed.n());
			} finally {
				listener.Stop();
			}
		}
	}
}
