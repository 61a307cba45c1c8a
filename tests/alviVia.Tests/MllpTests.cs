/*
 * Each recorder implements one engine callback interface and logs only the events a test checks,
 * as strings in arrival order, and the tests compare those lists exactly. The sync tests run their
 * body inside Serving, which keeps calling the server's vc on a second thread and calls vm once
 * the body ends. The async tests await the engine calls and await S in a finally block. The
 * broken-frame tests skip the client engine and use a raw TcpClient that writes BrokenFrame and
 * reads the four-byte reply. Every test polls for "disconnected" before comparing the server's
 * list, so the last event has been recorded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// MLLP in both trees, through the engines the Mllpclient and Mllpserver components hand their
	/// work to: the client engine (sync SyncMllpClientEngine, async AsyncMllpClientEngine) sends two HL7 messages to the server engine
	/// (sync SyncMllpServerEngine, async AsyncMllpServerEngine) on 127.0.0.1 and each send returns once the server's commit
	/// acknowledgement came back; a frame whose end block is not followed by the EOL character is
	/// reported by the server (671) and answered with a NAK.
	/// </summary>
	public class MllpTests {
		/// <summary>
		/// The two messages differ in the MSH field holding 1 or 2 and in their second segment, so
		/// the recorded "message" events show which send each came from and in what order; segments
		/// end in \r and the text is ASCII, as the recorders decode it.
		/// </summary>
		private const string First = "MSH|^~\\&|LAB|A|HIS|B|20260101||ORU^R01|1|P|2.5\rPID|1||42\r";
		private const string Second = "MSH|^~\\&|LAB|A|HIS|B|20260101||ORU^R01|2|P|2.5\rOBX|1|NM|GLU||5.4\r";

		// The server reports the missing EOL, hands the message on, NAKs it, then reports the byte
		// it left for the next frame as data before a start block.
		private static readonly string[] Broken = { "error 671", "message MSH|^~\\&|X", "ackout False", "error 671", "disconnected" };

		/// <summary>
		/// The frame is 11, the ASCII text, 28, then 'Z' where the EOL byte belongs; that 'Z' is
		/// the byte the second error in Broken refers to.
		/// </summary>
		private static byte[] BrokenFrame() {
			List<byte> frame = new List<byte> { 11 };
			frame.AddRange(Encoding.ASCII.GetBytes("MSH|^~\\&|X"));
			frame.Add(28);
			frame.Add((byte)'Z');
			return frame.ToArray();
		}

		/// <summary>Reads the 4-byte reply to a frame from a raw peer.</summary>
		private static byte[] Reply(TcpClient peer) {
			// The loop is needed because Receive may return fewer bytes than asked for. A return
			// of 0 ends the loop and leaves zeros in the unread slots, so a short reply fails the
			// byte assertion instead of hanging. The 10000 ms ReceiveTimeout makes Receive throw a
			// SocketException if no answer comes.
			byte[] reply = new byte[4];
			int read = 0;
			peer.Client.ReceiveTimeout = 10000;
			while (read < 4) {
				int n = peer.Client.Receive(reply, read, 4 - read, SocketFlags.None);
				if (n <= 0) break;
				read += n;
			}
			return reply;
		}

		/// <summary>
		/// Every access to Events takes a lock on the list, so callbacks on engine threads and
		/// reads from the test thread do not interleave.
		/// </summary>
		private class Recorder {
			public readonly List<string> Events = new List<string>();
			public void Add(string e) { lock (Events) Events.Add(e); }
			public bool Has(string e) { lock (Events) return Events.Contains(e); }
			public string[] All() { lock (Events) return Events.ToArray(); }
			/// <summary>
			/// Polls every 10 ms, at most 500 times (about five seconds), and returns without error
			/// if the event never appears; the Assert.Equal that follows then reports it missing.
			/// </summary>
			public void Wait(string e) { for (int i = 0; i < 500 && !Has(e); i++) Thread.Sleep(10); }
		}

		private sealed class SyncServer : Recorder, Bii {
			/// <summary>
			/// Holds one buffer per connection id. FireStartTransfer replaces it, FireTransfer
			/// appends decoded chunks, and FireEndTransfer records the whole text as one event, so
			/// a message split into several chunks still equals First or Second. Where both locks
			/// are held, the data lock is taken before Add's lock on Events.
			/// </summary>
			private readonly Dictionary<string, StringBuilder> data = new Dictionary<string, StringBuilder>();
			public void FireConnected(string id, int code, string description) { }
			public void FireConnectionRequest(string address, int port, bool[] accept) { }
			public void FireDisconnected(string id, int code, string description) { Add("disconnected"); }
			public void FireStartTransfer(string id) { lock (data) data[id] = new StringBuilder(); }
			public void FireEndTransfer(string id) { lock (data) Add("message " + data[id]); }
			public void FireTransfer(string id, long bytes, byte[] text) { lock (data) data[id].Append(Encoding.ASCII.GetString(text)); }
			public void FireLog(string id, int level, string message, string logType) { }
			public void FireError(string id, int code, string description) { Add("error " + code); }
			public void FireAckIn(string id, bool accepted) { }
			/// <summary>
			/// Only accept[0] is recorded, at the moment the callback receives it; the NAK tests
			/// expect False there.
			/// </summary>
			public void FireAckOut(string id, bool[] accept) { Add("ackout " + accept[0]); }
		}

		private sealed class SyncClient : Recorder, BiL {
			public void FireConnected(int statusCode, string description) { }
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireError(int errorCode, string description) { Add("error " + errorCode); }
			public void FireDisconnected(int statusCode, string description) { }
			public void FireLog(int logLevel, string message, string logType) { }
			public void FireAckIn(bool accepted) { Add("ackin " + accepted); }
			public void FireAckOut(bool[] accept) { }
			public void FireStartTransfer() { }
			public void FireTransfer(long bytesTransferred, byte[] text) { }
			public void FireEndTransfer() { }
		}

		private sealed class AsyncServer : Recorder, Jgg {
			private readonly Dictionary<string, StringBuilder> data = new Dictionary<string, StringBuilder>();
			public void FireConnected(string id, int code, string description) { }
			public void FireConnectionRequest(string address, int port, bool[] accept) { }
			public void FireDisconnected(string id, int code, string description) { Add("disconnected"); }
			public void FireError(string id, int code, string description) { Add("error " + code); }
			public void FireEndTransfer(string id) { lock (data) Add("message " + data[id]); }
			public void FireStartTransfer(string id) { lock (data) data[id] = new StringBuilder(); }
			public void FireTransfer(string id, long bytes, byte[] text) { lock (data) data[id].Append(Encoding.ASCII.GetString(text)); }
			public void FireLog(string id, int level, string message, string logType) { }
			public void FireAckIn(string id, bool accepted) { }
			public void FireAckOut(string id, bool[] accept) { Add("ackout " + accept[0]); }
			public void FireSSLClientAuthentication(string id, byte[] cert, string subject, string issuer, string status, bool[] accept) { }
			public void FireSSLStatus(string id, string message) { }
			public void FireSSLConnectionRequest(string id, string suites, string algs, int[] storeType, string[] store, string[] password, string[] subject) { }
		}

		private sealed class AsyncClient : Recorder, Jgd {
			public void FireConnected(int statusCode, string description) { }
			public void FireDisconnected(int statusCode, string description) { }
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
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

		/// <summary>Runs the sync server's event pump on a thread of its own while body runs.</summary>
		private static void Serving(SyncMllpServerEngine server, Action body) {
			bool stop = false;
			Thread pump = new Thread(() => { while (!stop) { server.vc(); Thread.Sleep(2); } });
			pump.Start();
			try {
				body();
			} finally {
				// Join waits for the loop to see stop and return from its current vc call, so vm
				// runs only after that thread has ended, whether body returned or threw.
				stop = true;
				pump.Join();
				server.vm();
			}
		}

		[Fact]
		public void SyncClientSendsTwoMessagesAndEachIsAcknowledged() {
			SyncServer owner = new SyncServer();
			SyncMllpServerEngine server = new SyncMllpServerEngine(owner, new object());
			server.OZ(0);
			server.X();
			SyncClient events = new SyncClient();
			Serving(server, () => {
				SyncMllpClientEngine client = new SyncMllpClientEngine(events, new object());
				client.Os("127.0.0.1");
				// The client gets the value the server reports through Uy, the same value the
				// raw-peer test uses as the TcpClient port.
				client.Ur(server.Uy());
				client.Tr(10);
				client.vT();
				client.V(Encoding.ASCII.GetBytes(First));
				client.X();
				client.V(Encoding.ASCII.GetBytes(Second));
				client.X();
				client.OW(false);
				// Waiting while Serving's loop still runs gives the server time to record
				// "disconnected", the last entry the assertion expects.
				owner.Wait("disconnected");
			});
			Assert.Equal(new[] { "message " + First, "ackout True", "message " + Second, "ackout True", "disconnected" }, owner.All());
			Assert.Equal(new[] { "ackin True", "ackin True" }, events.All());
		}

		[Fact]
		public void SyncServerAnswersABrokenFrameWithANak() {
			SyncServer owner = new SyncServer();
			SyncMllpServerEngine server = new SyncMllpServerEngine(owner, new object());
			server.OZ(0);
			server.X();
			byte[] reply = null;
			Serving(server, () => {
				// The using block closes the raw connection right after the reply is read, and
				// that closing is what produces the "disconnected" event polled for below.
				using (TcpClient peer = new TcpClient("127.0.0.1", server.Uy())) {
					peer.Client.Send(BrokenFrame());
					reply = Reply(peer);
				}
				owner.Wait("disconnected");
			});
			// The expected reply is the start block, 21 (the ASCII NAK control character), the end
			// block and a carriage return.
			Assert.Equal(new byte[] { 11, 21, 28, 13 }, reply);
			Assert.Equal(Broken, owner.All());
		}

		[Fact]
		public async Task AsyncClientSendsTwoMessagesAndEachIsAcknowledged() {
			AsyncServer owner = new AsyncServer();
			AsyncMllpServerEngine server = new AsyncMllpServerEngine(owner, new object());
			await ((Sr)server).g();
			AsyncClient events = new AsyncClient();
			try {
				AsyncMllpClientEngine client = new AsyncMllpClientEngine(events, new object());
				client.by("127.0.0.1");
				client.Dz(server.AK());
				client.cv(10);
				await client.d(true, false);
				client.k(Encoding.ASCII.GetBytes(First));
				await client.k();
				client.k(Encoding.ASCII.GetBytes(Second));
				await client.k();
				await client.d(false, false);
				owner.Wait("disconnected");
			} finally {
				// S is awaited in finally, so it runs even if a send or the wait throws, and
				// before the assertions read the lists.
				await server.S();
			}
			Assert.Equal(new[] { "message " + First, "ackout True", "message " + Second, "ackout True", "disconnected" }, owner.All());
			Assert.Equal(new[] { "ackin True", "ackin True" }, events.All());
		}

		[Fact]
		public async Task AsyncServerAnswersABrokenFrameWithANak() {
			AsyncServer owner = new AsyncServer();
			AsyncMllpServerEngine server = new AsyncMllpServerEngine(owner, new object());
			await ((Sr)server).g();
			byte[] reply;
			try {
				using (TcpClient peer = new TcpClient("127.0.0.1", server.AK())) {
					peer.Client.Send(BrokenFrame());
					reply = Reply(peer);
				}
				owner.Wait("disconnected");
			} finally {
				await server.S();
			}
			Assert.Equal(new byte[] { 11, 21, 28, 13 }, reply);
			Assert.Equal(Broken, owner.All());
		}
	}
}
