/*
 * Builds a temporary directory holding three source files and runs OFTP client engines against an
 * async server engine whose owner, Server, answers its callbacks. Listen creates the server and
 * its owner. The owner records each event as a string under a lock, refuses a wrong password and
 * the virtual file REFUSED, and maps each accepted virtual name to a path under serverDir. Once
 * two files have arrived, each FireReadyToSend call starts the next step: first the waiting file,
 * then the logoff. Each test drives a client in a fixed call order inside Within, then checks the
 * written files and the recorded event strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The OFTP engines behind the Oftpclient components of both trees (async AsyncOftpClientEngine, sync SyncOftpClientEngine) against
	/// the engine behind the async Oftpserver (AsyncOftpServerEngine, with a AsyncOftpSession session per client) over 127.0.0.1:
	/// the client logs on, sends two files, takes the file the server has waiting for it and logs
	/// off, each file answered with an end-to-end response; both clients over TLS, where the server
	/// hears the TLS events with the session's connection id and may refuse the client's certificate;
	/// a wrong client password is refused; a file the server refuses and a server with another password are reported.
	/// </summary>
	public class OftpTests : IDisposable {
		/// <summary>
		/// A new GUID in "N" form (32 hex digits) per instance; xUnit builds a new instance for
		/// each test, so no two tests share a directory.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "oftp-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// one, two and waiting sit outside serverDir and clientDir, so any ONE, TWO or WAITING
		/// found in those directories must have come through a transfer.
		/// </summary>
		private readonly string serverDir, clientDir, one, two, waiting;

		public OftpTests() {
			serverDir = Directory.CreateDirectory(Path.Combine(dir, "server")).FullName;
			clientDir = Directory.CreateDirectory(Path.Combine(dir, "client")).FullName;
			one = Path.Combine(dir, "one.txt");
			two = Path.Combine(dir, "two.bin");
			waiting = Path.Combine(dir, "waiting.txt");
			// CRLF line ends are written on purpose: Exchanged compares bytes, so they must arrive
			// unchanged.
			File.WriteAllText(one, "first file\r\nsecond line\r\n");
			// 9000 bytes from the fixed seed 7, so every run sends the same data; Exchanged
			// expects the server's end event to report exactly this size ("end 0 TWO 9000").
			byte[] data = new byte[9000];
			new Random(7).NextBytes(data);
			File.WriteAllBytes(two, data);
			File.WriteAllText(waiting, "a file waiting for the client");
		}

		public void Dispose() {
			// An IOException is swallowed so leftover files can't fail the test; other exceptions
			// still propagate.
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		/// <summary>The component side of the server engine: accepts CLIENT with its password, keeps the files it is sent, and has one waiting.</summary>
		private sealed class Server : JgL {
			/// <summary>
			/// Set by Listen after construction, because the engine takes this owner in its
			/// constructor; FireReadyToSend needs it to start the send and the logoff.
			/// </summary>
			public AsyncOftpServerEngine Engine;
			/// <summary>
			/// Connected keeps the id from the latest FireConnected; AsyncExchange looks for TLS
			/// event strings carrying this id.
			/// </summary>
			public string Directory, Waiting, Connected;
			public bool RefuseClientCerts;
			/// <summary>
			/// Callbacks arrive from the engine's tasks while the test reads this list, so Add and
			/// Has take its lock.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			/// <summary>
			/// received counts direction-0 ends and gates FireReadyToSend; sent picks between the
			/// send and the logoff.
			/// </summary>
			private int received;
			private bool sent;

			private void Add(string e) { lock (Events) Events.Add(e); }
			public bool Has(string e) { lock (Events) return Events.Contains(e); }

			/// <summary>
			/// The engine reads its answer from element 0 of the array arguments. The event is
			/// recorded before the password check, so a refused logon still leaves "accept CLIENT".
			/// </summary>
			public void FireAcceptConnection(string id, string ssid, string password, int version, int[] serverVersion, bool[] accept, int[] errorCode, string[] description) {
				Add("accept " + ssid);
				if (password != "SECRET") {
					accept[0] = false;
					errorCode[0] = 4;
				}
			}
			public void FireAcceptFile(string id, string virtualFileName, string date, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] description) {
				// The path is set before the refusal check, so every virtual name maps to
				// serverDir/<name>; a refused file must still never show up there.
				fileName[0] = Path.Combine(Directory, virtualFileName);
				if (virtualFileName == "REFUSED") {
					accept[0] = false;
					// Code 3 and "Not wanted." come back to the client;
					// ARefusedFileAndAWrongServerPasswordAreReported finds the description in the
					// exception's message.
					errorCode[0] = 3;
					description[0] = "Not wanted.";
				}
			}
			public void FireEndTransfer(string id, int direction, string localFile, string virtualFileName, string date, string destination, string originator, int code, string reason, long size, string hash, bool[] send) {
				Add("end " + direction + " " + virtualFileName + " " + size);
				// Only direction-0 ends count toward the two files that gate FireReadyToSend.
				if (direction == 0) received++;
			}
			// After the client's two files the server sends its waiting file, then ends the session.
			public void FireReadyToSend(string id) {
				// In the OftpOne tests only one file is sent, so received stays at 1 and the
				// server never sends or logs off on its own; the client logs off instead.
				if (received < 2) return;
				// The first call after the second file sends waiting as WAITING to CLIENTSFID; any
				// later call logs off.
				Task next = sent ? Engine.Logoff(id) : Engine.SendFile(id, "CLIENTSFID", Waiting, "WAITING");
				// Flipped as soon as the send starts, not when it ends, so the next
				// FireReadyToSend goes to Logoff.
				sent = true;
				// A void callback can't await the task, so a fault is only recorded as "failed
				// <first inner message>"; success adds nothing.
				next.ContinueWith(t => Add("failed " + t.Exception.InnerException.Message), TaskContinuationOptions.OnlyOnFaulted);
			}
			public void FireEndResponse(string id, string virtualFileName, string date, string destination, string originator, string creator, int code, string reason, string[] hash, string signature, int direction) {
				// Exchanged expects "response WAITING 0", and the OftpOne tests expect "response
				// EARLIER 0".
				Add("response " + virtualFileName + " " + code);
			}
			public void FireError(string id, int code, string description) { Add("error " + code); }
			/// <summary>
			/// Connected is only stored here; it is not added to Events.
			/// </summary>
			public void FireConnected(string id, int code, string description) { Connected = id; }
			public void FireConnectionRequest(string address, int port, bool[] accept) { }
			public void FireDisconnected(string id, int code, string description) { Add("disconnected"); }
			public void FirePITrail(string id, int direction, byte[] data, int code, string message) { }
			public void FireStartTransfer(string id, int direction, string[] file, string virtualFileName, string date, string destination, string originator) { }
			public void FireTransfer(string id, int direction, string file, string virtualFileName, string date, string destination, string originator, long bytes, byte[] text) { }
			public void FireCertificateReceived(string id, string file, int type) { }
			public void FireLog(string id, int level, string message, string type) { }
			public void FireSSLClientAuthentication(string id, byte[] cert, string subject, string issuer, string status, bool[] accept) {
				// The id goes into the event; on a fresh server the refusal test expects it to be
				// "1".
				Add("client cert " + id);
				// With RefuseClientCerts set, the answer is false, and the session ends before
				// FireAcceptConnection runs.
				accept[0] = !RefuseClientCerts;
			}
			/// <summary>
			/// Both TLS events carry the id, so AsyncExchange can tie them to the session seen in
			/// FireConnected.
			/// </summary>
			public void FireSSLStatus(string id, string message) { Add("tls " + id); }
			public void FireSSLConnectionRequest(string id, string suites, string algorithms, int[] storeType, string[] store, string[] password, string[] subject) { Add("tls request " + id); }
		}

		/// <summary>The component side of either client engine: records the end-to-end responses and transfers.</summary>
		private sealed class Client : Jgx, BiK {
			/// <summary>
			/// Locked in Add for the same reason as Server's list: engine callbacks may run on
			/// other threads.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			private void Add(string e) { lock (Events) Events.Add(e); }
			public void FireEndResponse(string virtualFileName, string date, string destination, string originator, string creator, int code, string reason, string[] hash, string signature, int direction) {
				// Code and direction are both recorded; a positive answer to a sent file reads
				// "response ONE 0 0".
				Add("response " + virtualFileName + " " + code + " " + direction);
			}
			public void FireEndTransfer(int direction, string localFile, string virtualFileName, string date, string destination, string originator, int code, string reason, long size, string hash, bool[] send) {
				Add("end " + direction + " " + virtualFileName + " " + size);
			}
			/// <summary>
			/// Exchanged asserts that no recorded event starts with "error".
			/// </summary>
			public void FireError(int code, string description) { Add("error " + code); }
			public void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string date, string destination, string originator) { }
			public void FireCertificateReceived(string file, int type) { }
			public void FireTransfer(int direction, string localFile, string virtualFileName, string date, string destination, string originator, long bytes, byte[] text) { }
			public void FireAcceptFile(string virtualFileName, string date, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] code, string[] description) { }
			public void FirePITrail(int direction, byte[] data, int code, string message) { }
			public void FireLog(int level, string message, string type) { }
			/// <summary>
			/// Adds "tls" without an id; the exchanges expect it exactly when a pfx was given.
			/// </summary>
			public void FireSSLStatus(string message) { Add("tls"); }
			/// <summary>
			/// Every server certificate is accepted, whatever status is reported, so the TLS
			/// exchanges rest on this answer.
			/// </summary>
			public void FireSSLServerAuthentication(byte[] cert, string subject, string issuer, string status, bool[] accept) { accept[0] = true; }
		}

		private async Task<Server> Listen(byte[] pfx) {
			// The owner is built first because the engine constructor takes it.
			Server owner = new Server { Directory = serverDir, Waiting = waiting };
			AsyncOftpServerEngine server = new AsyncOftpServerEngine(owner, new object());
			owner.Engine = server;
			server.S("SERVERSFID");
			server.j("SERVERSSID");
			server.a("SRVPWD");
			server.bK("127.0.0.1");
			server.bI(0);
			// Only with a pfx are the three extra calls made; AsyncExchange, SyncExchange and the
			// refusal test pass ReceiverPfx.
			if (pfx != null) {
				server.bA(new No(3, pfx, "pw", "*"));
				server.F(true);
				server.bW(true);
			}
			// Awaited before returning, so callers only read Engine.AK() after g has completed.
			await server.g();
			return owner;
		}

		private static async Task Within(Task task) {
			// If the 30-second delay finishes first, Assert.Same fails the test. The task itself
			// is not cancelled.
			Assert.Same(task, await Task.WhenAny(task, Task.Delay(30000)));
			// A faulted task also wins WhenAny, and awaiting it rethrows its own exception; that
			// is how ThrowsAsync<Jqo> sees the engine's error through Within.
			await task;
		}

		private AsyncOftpClientEngine AsyncClient(Client owner, int port, string password, bool tls) {
			AsyncOftpClientEngine client = new AsyncOftpClientEngine(owner, new object());
			// The OftpOne test calls JM(1) afterwards, replacing this 3.
			client.JM(3);
			if (tls) {
				// The TLS client also gets a No built from SenderPfx.
				client.JO(true);
				client.bA(new No(3, AsTestCerts.SenderPfx, "pw", "*"));
			}
			client.by("127.0.0.1");
			client.Dz(port);
			client.cv(20);
			client.w("CLIENT");
			// FireAcceptConnection accepts only "SECRET"; AWrongClientPasswordIsRefused passes
			// "WRONG" here.
			client.H(password);
			client.M("CLIENTSFID");
			// These three values match the ones Listen gives the server. The wary client replaces
			// "SRVPWD" with "OTHER" to get code 674.
			client.JU("SERVERSSID");
			client.Jg("SRVPWD");
			client.JL("SERVERSFID");
			client.C(clientDir);
			return client;
		}

		/// <summary>The files went both ways whole, each answered with a positive end-to-end response.</summary>
		private void Exchanged(Server server, Client client) {
			// Files land under their virtual names, because FireAcceptFile maps each name to a
			// path in serverDir.
			Assert.Equal(File.ReadAllBytes(one), File.ReadAllBytes(Path.Combine(serverDir, "ONE")));
			Assert.Equal(File.ReadAllBytes(two), File.ReadAllBytes(Path.Combine(serverDir, "TWO")));
			// WAITING can only reach clientDir through the server's FireReadyToSend send, which
			// follows the client's second file.
			Assert.Equal(File.ReadAllBytes(waiting), File.ReadAllBytes(Path.Combine(clientDir, "WAITING")));
			Assert.Contains("response ONE 0 0", client.Events);
			Assert.Contains("response TWO 0 0", client.Events);
			Assert.True(server.Has("response WAITING 0"));
			Assert.True(server.Has("end 0 TWO 9000"));
			Assert.DoesNotContain(client.Events, e => e.StartsWith("error"));
		}

		/// <summary>The async client's exchange with the server (over TLS when pfx is given).</summary>
		private async Task AsyncExchange(byte[] pfx) {
			Server server = await Listen(pfx);
			Client owner = new Client();
			AsyncOftpClientEngine client = AsyncClient(owner, server.Engine.AK(), "SECRET", pfx != null);
			// The whole sequence runs in one task, so Within limits logon, both sends and the last
			// two calls to 30 seconds together.
			await Within(Task.Run(async () => {
				await client.Ek();
				await client.be(one, "ONE");
				await client.be(two, "TWO");
				await client.Eg();
				await client.Ei();
			}));
			Exchanged(server, owner);
			// The client hears TLS status only over TLS, and hears none on a plain connection.
			Assert.Equal(pfx != null, owner.Events.Contains("tls"));
			// The server hears the TLS request, the client's certificate and the TLS status with the session's id.
			Assert.Equal(pfx != null, server.Has("tls request " + server.Connected) && server.Has("tls " + server.Connected));
			Assert.Equal(pfx != null, server.Has("client cert " + server.Connected));
			// The server is stopped only after all the assertions above have passed.
			await server.Engine.S();
		}

		/// <summary>The sync client's exchange with the server; over TLS (pfx given) it trusts the server's certificate in SSLServerAuthentication.</summary>
		private async Task SyncExchange(byte[] pfx) {
			Server server = await Listen(pfx);
			Client owner = new Client();
			// The port is read before Task.Run, outside the lambda.
			int port = server.Engine.AK();
			await Within(Task.Run(() => {
				// The sync engine is built and driven inside Task.Run, so its blocking calls run
				// on a pool thread and Within can time them out.
				SyncOftpClientEngine client = new SyncOftpClientEngine(owner, new object());
				client.PD(3);
				// Over TLS the sync client only gets PU(true), with no No from a pfx, unlike
				// AsyncClient.
				if (pfx != null) client.PU(true);
				client.Os("127.0.0.1");
				client.Ur(port);
				client.Tr(20);
				client.V("CLIENT");
				client.a("SECRET");
				client.D("CLIENTSFID");
				client.PG("SERVERSSID");
				client.Pk("SRVPWD");
				client.PP("SERVERSFID");
				client.j(clientDir);
				// Same order as the async exchange: logon, ONE, TWO, then lt and lX.
				client.lE();
				client.a(one, "ONE");
				client.a(two, "TWO");
				client.lt();
				client.lX();
			}));
			Exchanged(server, owner);
			Assert.Equal(pfx != null, owner.Events.Contains("tls"));
			await server.Engine.S();
		}

		[Fact]
		public Task AsyncClientSendsTwoFilesAndReceivesTheWaitingOne() {
			return AsyncExchange(null);
		}

		[Fact]
		public Task SyncClientSendsTwoFilesAndReceivesTheWaitingOne() {
			return SyncExchange(null);
		}

		[Fact]
		public async Task AsyncClientSendsAFileAndAnEndResponseOverOftpOne() {
			Server server = await Listen(null);
			Client owner = new Client();
			AsyncOftpClientEngine client = AsyncClient(owner, server.Engine.AK(), "SECRET", false);
			// Replaces the 3 set in AsyncClient.
			client.JM(1);
			await Within(Task.Run(async () => {
				await client.Ek();
				await client.be(one, "ONE");
				// The server records this as "response EARLIER 0", asserted below.
				await client.k("EARLIER", "20240229235958", "SERVERSFID", "CLIENTSFID", "", 0, "", "", "");
				await client.Ei();
			}));
			// Only ONE is checked: with a single file sent, received never reaches 2, so no
			// WAITING arrives.
			Assert.Equal(File.ReadAllBytes(one), File.ReadAllBytes(Path.Combine(serverDir, "ONE")));
			Assert.Contains("response ONE 0 0", owner.Events);
			Assert.True(server.Has("response EARLIER 0"));
			await server.Engine.S();
		}

		[Fact]
		public async Task SyncClientSendsAFileOverOftpOne() {
			Server server = await Listen(null);
			Client owner = new Client();
			int port = server.Engine.AK();
			await Within(Task.Run(() => {
				SyncOftpClientEngine client = new SyncOftpClientEngine(owner, new object());
				client.PD(1);
				client.Os("127.0.0.1");
				client.Ur(port);
				client.Tr(20);
				client.V("CLIENT");
				client.a("SECRET");
				client.D("CLIENTSFID");
				client.PG("SERVERSSID");
				client.Pk("SRVPWD");
				client.PP("SERVERSFID");
				client.j(clientDir);
				client.lE();
				client.a(one, "ONE");
				// Mirrors the async k call; the server records "response EARLIER 0".
				client.Y("EARLIER", "20240229235958", "SERVERSFID", "CLIENTSFID", "", 0, "", "", "");
				client.lX();
			}));
			Assert.Equal(File.ReadAllBytes(one), File.ReadAllBytes(Path.Combine(serverDir, "ONE")));
			Assert.Contains("response ONE 0 0", owner.Events);
			Assert.True(server.Has("response EARLIER 0"));
			await server.Engine.S();
		}

		[Fact]
		public async Task AsyncClientExchangesOverTls() {
			// First the full exchange over TLS, on its own server.
			await AsyncExchange(AsTestCerts.ReceiverPfx);
			// A client certificate the server refuses in SSLClientAuthentication ends the session before the logon.
			Server server = await Listen(AsTestCerts.ReceiverPfx);
			// Set before the client connects, so FireSSLClientAuthentication answers false.
			server.RefuseClientCerts = true;
			AsyncOftpClientEngine client = AsyncClient(new Client(), server.Engine.AK(), "SECRET", true);
			await Assert.ThrowsAsync<Jqo>(() => Within(client.Ek()));
			// The certificate event came first, on this fresh server's first connection.
			Assert.True(server.Has("client cert 1"));
			// Refusing the certificate stopped the session before FireAcceptConnection ran, so no
			// "accept" event was recorded.
			Assert.False(server.Has("accept CLIENT"));
			Assert.Empty(server.Engine.vv());
			await server.Engine.S();
		}

		[Fact]
		public Task SyncClientExchangesOverTls() {
			return SyncExchange(AsTestCerts.ReceiverPfx);
		}

		[Fact]
		public async Task AWrongClientPasswordIsRefused() {
			Server server = await Listen(null);
			Client owner = new Client();
			AsyncOftpClientEngine client = AsyncClient(owner, server.Engine.AK(), "WRONG", false);
			// Ek fails with Jqo, and n() gives 677 for this refusal.
			Jqo refused = await Assert.ThrowsAsync<Jqo>(() => Within(client.Ek()));
			Assert.Equal(677, refused.n());
			// The server did see the logon, because Add runs before the password check.
			Assert.True(server.Has("accept CLIENT"));
			// Nothing was written to serverDir after the refused logon.
			Assert.Empty(Directory.GetFiles(serverDir));
			await server.Engine.S();
		}

		[Fact]
		public async Task ARefusedFileAndAWrongServerPasswordAreReported() {
			Server server = await Listen(null);
			AsyncOftpClientEngine client = AsyncClient(new Client(), server.Engine.AK(), "SECRET", false);
			await Within(client.Ek());
			// The server's negative answer (SFNA) carries its reason, and the session goes on.
			Jqo refused = await Assert.ThrowsAsync<Jqo>(() => Within(client.be(one, "REFUSED")));
			Assert.Equal(671, refused.n());
			Assert.Contains("Not wanted.", refused.Message);
			// The same client, still logged on, sends ONE successfully afterwards.
			await Within(client.be(one, "ONE"));
			Assert.Equal(File.ReadAllBytes(one), File.ReadAllBytes(Path.Combine(serverDir, "ONE")));
			// The refused file was never written to the path FireAcceptFile gave it.
			Assert.False(File.Exists(Path.Combine(serverDir, "REFUSED")));
			// A server that answers with another password than the client expects is not trusted.
			AsyncOftpClientEngine wary = AsyncClient(new Client(), server.Engine.AK(), "SECRET", false);
			wary.Jg("OTHER");
			Jqo untrusted = await Assert.ThrowsAsync<Jqo>(() => Within(wary.Ek()));
			// 674 is the code expected when the server's password doesn't match what the client
			// expects.
			Assert.Equal(674, untrusted.n());
			await server.Engine.S();
		}
	}
}
