/*
 * These tests drive AsyncTlsSession over loopback sockets. Serve hands the server side of a single
 * accepted connection to a lambda that runs as a Task. The test thread works the client side, then
 * waits on that task, so a server-side failure also fails the test. Check records the status it is
 * given and the log lines, and always accepts. Tls13 runs one full client/server exchange and
 * returns the client's session. The resumption test calls it twice with the same server cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The engine's own TLS session (AsyncTlsSession on its base TlsEngine) over 127.0.0.1: as a client against
	/// a .NET SslStream server (TLS 1.2, what Mono's SslStream speaks), client and server together
	/// over TLS 1.3 with a client certificate and then resumed with the ticket, and under the async
	/// FTP engine with SSLProvider internal; an untrusted server certificate is refused.
	/// </summary>
	public class TlsTests {
		/// <summary>
		/// Passed both to WI and to Wv, so one object gathers the log lines and the status string
		/// of the peer-certificate check.
		/// </summary>
		private sealed class Check : qK, oz {
			public readonly List<string> Lines = new List<string>();
			public string Status;
			public bool Accept(No certificate, string status) {
				Status = status;
				// Accepts whatever the status, so the handshake goes on even when the status is
				// not "OK".
				return true;
			}
			public void Log(string line) {
				lock (Lines) Lines.Add(line);
			}
		}

		/// <summary>
		/// The password "pw" is the same one the SslStream servers use to open these PFX files.
		/// </summary>
		private static No Cert(byte[] pfx) {
			return new No(3, pfx, "pw", "*");
		}

		/// <summary>
		/// N can return fewer bytes than asked, so the loop reads until count bytes arrive. On 0 it
		/// stops early and the rest of the buffer stays zero.
		/// </summary>
		private static byte[] Read(aB tls, int count) {
			byte[] data = new byte[count];
			int done = 0;
			while (done < count) {
				int n = tls.N(data, done, count - done);
				if (n == 0) break;
				done += n;
			}
			return data;
		}

		/// <summary>Runs server on one accepted connection of a fresh listener; returns its port.</summary>
		private static int Serve(Action<Stream> server, out Task task) {
			// Port 0 makes the OS choose a free port, which is read back from LocalEndpoint for
			// the client to connect to.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			task = Task.Run(() => {
				try {
					using (TcpClient accepted = listener.AcceptTcpClient()) server(accepted.GetStream());
				} finally {
					// The listener stops after its one connection even if the server lambda
					// throws. The exception reaches the test through the task.
					listener.Stop();
				}
			});
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		[Fact]
		public void ClientTalksToSslStreamServer() {
			Task server;
			int port = Serve(stream => {
				using (SslStream ssl = new SslStream(stream)) {
					// TLS 1.2 only, no client certificate asked, no revocation check.
					ssl.AuthenticateAsServer(new X509Certificate2(AsTestCerts.ReceiverPfx, "pw"), false, SslProtocols.Tls12, false);
					byte[] data = new byte[5];
					int done = 0;
					while (done < 5) done += ssl.Read(data, done, 5 - done);
					// "HELLO" (5) + " from " (6) + "Tls12" (5) gives the 16 bytes the client
					// reads.
					byte[] answer = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(data).ToUpperInvariant() + " from " + ssl.SslProtocol);
					ssl.Write(answer);
					// Keeps the SslStream open until the client sends more or ends the connection,
					// so the answer is not cut off.
					ssl.Read(data, 0, 1);
				}
			}, out server);
			using (TcpClient client = new TcpClient("127.0.0.1", port)) {
				AsyncTlsSession tls = new AsyncTlsSession(client.GetStream(), true);
				Check check = new Check();
				tls.WI(check);
				tls.Wv(check).Wait();
				Assert.True(tls.QI());
				tls.m(Encoding.ASCII.GetBytes("hello"), 0, 5).Wait();
				Assert.Equal("HELLO from Tls12", Encoding.ASCII.GetString(Read(tls, 16)));
				Assert.Contains("AS Receiver", ((No)tls.QA()).YE());
				tls.QK().Wait();
			}
			Assert.True(server.Wait(10000));
		}

		/// <summary>One AsyncTlsSession client to a AsyncTlsSession server (TLS 1.3, the server asks for the client's certificate); returns the session the client may resume.</summary>
		private static qN Tls13(Check serverLog, Hashtable cache, qN resume, out No clientSeen) {
			Task server;
			No seen = null;
			int port = Serve(stream => {
				AsyncTlsSession tls = new AsyncTlsSession(stream, false);
				tls.WW(Cert(AsTestCerts.ReceiverPfx));
				tls.WU(cache);
				// The server asks for the client's certificate; serverLog's status then says how
				// it was judged.
				tls.Wm(true);
				tls.WI(serverLog);
				tls.Wv(serverLog).Wait();
				seen = (No)tls.QA();
				byte[] data = Read(tls, 3);
				tls.m(data, 0, 3).Wait();
				// Holds the connection open until the client's side ends.
				Read(tls, 1);
			}, out server);
			qN session;
			using (TcpClient client = new TcpClient("127.0.0.1", port)) {
				AsyncTlsSession tls = new AsyncTlsSession(client.GetStream(), true);
				Check check = new Check();
				tls.WI(check);
				tls.WW(Cert(AsTestCerts.SenderPfx));
				tls.WK(resume);
				tls.Wv(check).Wait();
				tls.m(new byte[] { 1, 2, 3 }, 0, 3).Wait();
				Assert.Equal(new byte[] { 1, 2, 3 }, Read(tls, 3));
				// The session is taken while the connection is still open, before QK.
				session = (qN)tls.QW();
				tls.QK().Wait();
			}
			Assert.True(server.Wait(10000));
			clientSeen = seen;
			return session;
		}

		[Fact]
		public void Tls13WithClientCertificateThenResumed() {
			Check serverLog = new Check();
			Hashtable cache = new Hashtable();
			No clientCert;
			qN session = Tls13(serverLog, cache, null, out clientCert);
			Assert.Contains("AS Sender", clientCert.YE());
			// The status is not "OK", yet the handshake went through because Check accepts any
			// status.
			Assert.NotEqual("OK", serverLog.Status);
			// 772 is 0x0304, the TLS 1.3 protocol version value.
			Assert.Equal(772, session.Version);
			Assert.Contains(serverLog.Lines, line => line == "TLS handshake complete: Protocol: TLS 1.3, TLS_AES_128_GCM_SHA256.");
			// The second run passes the returned session and the same cache, so the server can
			// resume the session and logs ", resumed".
			Tls13(serverLog, cache, session, out clientCert);
			Assert.Contains(serverLog.Lines, line => line == "TLS handshake complete: Protocol: TLS 1.3, TLS_AES_128_GCM_SHA256, resumed.");
		}

		[Fact]
		public void UntrustedServerCertificateIsRefused() {
			Task server;
			int port = Serve(stream => {
				using (SslStream ssl = new SslStream(stream)) {
					ssl.AuthenticateAsServer(new X509Certificate2(AsTestCerts.ReceiverPfx, "pw"), false, SslProtocols.Tls12, false);
				}
			}, out server);
			using (TcpClient client = new TcpClient("127.0.0.1", port)) {
				AsyncTlsSession tls = new AsyncTlsSession(client.GetStream(), true);
				// With no check object the untrusted certificate is refused; Wait wraps the Jqo in
				// an AggregateException.
				Exception error = Assert.Throws<AggregateException>(() => tls.Wv(null).Wait()).InnerException;
				Assert.IsType<Jqo>(error);
				Assert.StartsWith("The peer's certificate was refused", error.Message);
				Assert.False(tls.QI());
			}
			// The client gives up during the handshake, so AuthenticateAsServer fails and the
			// server task faults.
			Assert.Throws<AggregateException>(() => server.Wait(10000));
		}

		private sealed class FtpOwner : oK {
			public readonly List<string> Names = new List<string>(), Status = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) { Names.Add(fileName); }
			public void FireEndTransfer(int direction) { }
			public void FireError(int errorCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
			public void FireSSLStatus(string message) { lock (Status) Status.Add(message); }
			/// <summary>
			/// Accepts any server certificate, so the FTP test depends only on the TLS path and not
			/// on trust.
			/// </summary>
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { accept[0] = true; }
		}

		/// <summary>The async FTP engine with SSLProvider internal (Da(2)) runs its control connection's TLS on AsyncTlsSession (tests/servers/ftp.sh).</summary>
		[Fact]
		public async Task FtpControlConnectionOnTheInternalProvider() {
			string port = Environment.GetEnvironmentVariable("FTP_PORT");
			Assert.False(string.IsNullOrEmpty(port), "FTP_PORT is not set: start tests/servers/ftp.sh");
			string name = "tls-" + Guid.NewGuid().ToString("N") + ".txt";
			// A uniquely named file in FTP_ROOT must show up among the listed names, which proves
			// the login and the listing ran.
			File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("FTP_ROOT"), name), "x");
			FtpOwner owner = new FtpOwner();
			AsyncFtpSession ftp = new AsyncFtpSession(owner, new object());
			ftp.by("127.0.0.1");
			ftp.Dz(int.Parse(port));
			ftp.hW(Environment.GetEnvironmentVariable("FTP_USER"));
			ftp.hG(Environment.GetEnvironmentVariable("FTP_PASSWORD"));
			ftp.cv(20);
			ftp.bc(2);
			ftp.Da(2);
			await ftp.AA();
			await ftp.n();
			await ftp.q();
			Assert.Contains(name, owner.Names);
			// Only the "TLS 1." prefix is checked, so any TLS 1.x version that was negotiated
			// passes.
			Assert.Contains(owner.Status, line => line.StartsWith("TLS handshake complete: Protocol: TLS 1."));
		}
	}
}
