/*
 * Two tests run a SyncMllpServerEngine on the loopback address and compare, in order, the
 * callbacks it makes on its owner. In the first test a SyncMllpClientEngine sends one MLLP block.
 * A background thread keeps calling the server's vc while the test thread is blocked in the
 * client. In the second test a raw TcpClient connects, and the test calls vc itself until the
 * connection shows up in gp, then shuts the server down through exB. Both tests stop the server
 * with vm in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The sync network chain (exd / exf / exB under the MLLP engines): a block sent by the MLLP
	/// client engine (SyncMllpClientEngine) over 127.0.0.1 reaches the MLLP server engine (SyncMllpServerEngine, its connection
	/// Bgv), which hands it to its owner and acknowledges it, as version 2 requires.
	/// </summary>
	public class SyncNetworkTests {
		/// <summary>
		/// Turns each callback into a short string, so one array comparison checks both which
		/// events came and their order.
		/// </summary>
		private sealed class ServerOwner : Bii {
			public readonly List<string> Events = new List<string>();
			/// <summary>
			/// The list is filled from whichever thread runs the server's pump and is read by the
			/// test thread, so every access takes its lock.
			/// </summary>
			private void Add(string e) { lock (Events) Events.Add(e); }
			public void FireConnected(string id, int code, string description) { Add("connected"); }
			public void FireConnectionRequest(string address, int port, bool[] accept) { Add("request " + address); }
			public void FireDisconnected(string id, int code, string description) { Add("disconnected"); }
			public void FireStartTransfer(string id) { Add("start"); }
			public void FireEndTransfer(string id) { Add("end"); }
			public void FireTransfer(string id, long bytes, byte[] data) { Add("data " + Encoding.ASCII.GetString(data)); }
			/// <summary>
			/// Log lines are ignored so they cannot change the sequence that the asserts compare.
			/// </summary>
			public void FireLog(string id, int level, string message, string logType) { }
			public void FireError(string id, int code, string description) { Add("error " + code); }
			public void FireAckIn(string id, bool accepted) { Add("ackin " + accepted); }
			public void FireAckOut(string id, bool[] accept) { Add("ackout"); }
		}

		[Fact]
		public void MllpBlockReachesServerAndIsAcknowledged() {
			ServerOwner owner = new ServerOwner();
			SyncMllpServerEngine server = new SyncMllpServerEngine(owner, new object());
			server.OZ(0);
			server.X();
			bool stop = false;
			// The test thread blocks inside client.X until the ACK arrives, so the server needs
			// this separate thread to keep calling vc, with a 2 ms sleep between calls.
			Thread pump = new Thread(() => { while (!stop) { server.vc(); Thread.Sleep(2); } });
			pump.Start();
			try {
				// The client gets a null owner; only the server's events are checked.
				SyncMllpClientEngine client = new SyncMllpClientEngine(null, new object());
				client.Os("127.0.0.1");
				client.Ur(server.Uy());
				client.Tr(10);
				client.OW(true);
				client.V(Encoding.ASCII.GetBytes("MSH|^~\\&|A|B"));
				client.X(); // version 2: returns once the server's ACK came back
				client.OW(false);
				// Waits at most 200 × 10 ms = 2 s for the server to report the disconnect before
				// the asserts run.
				for (int i = 0; i < 200 && !owner.Events.Contains("disconnected"); i++) Thread.Sleep(10);
			} finally {
				// The flag is set before Join so the pump loop ends, and vm runs only after no
				// thread is still calling vc.
				stop = true;
				pump.Join();
				server.vm();
			}
			lock (owner.Events) {
				// The client's one block gives start, data and end, and then ackout for the
				// acknowledgement the server sent back.
				Assert.Equal(new[] { "request 127.0.0.1", "connected", "start", "data MSH|^~\\&|A|B", "end", "ackout", "disconnected" }, owner.Events.ToArray());
			}
		}

		[Fact]
		public void ShutdownClosesEveryConnectionAndStopsListening() {
			ServerOwner owner = new ServerOwner();
			SyncMllpServerEngine server = new SyncMllpServerEngine(owner, new object());
			server.OZ(0);
			server.X();
			System.Net.Sockets.TcpClient peer = new System.Net.Sockets.TcpClient("127.0.0.1", server.Uy());
			try {
				// The test calls vc itself, for up to 2 s, until the accepted connection appears
				// in gp.
				for (int i = 0; i < 200 && server.gp().Count == 0; i++) { server.vc(); Thread.Sleep(10); }
				Assert.Equal(1, server.gp().Count);
				((exB) server).V();
				Assert.False(((exf) server).S());
				Assert.Equal(0, server.gp().Count);
				// With a timeout, a server that left the socket open makes Receive throw instead
				// of hanging the test.
				peer.Client.ReceiveTimeout = 5000;
				Assert.Equal(0, peer.Client.Receive(new byte[1])); // the server closed its end
			} finally {
				peer.Close();
				server.vm();
			}
			// The peer sends nothing, so no transfer events come between connected and
			// disconnected.
			lock (owner.Events) Assert.Equal(new[] { "request 127.0.0.1", "connected", "disconnected" }, owner.Events.ToArray());
		}
	}
}
