/*
 * Drives the AS4 client and server engines against each other over a local HTTP host built in the
 * test. Client and Server load the two AsTestCerts keys the opposite way round. Host turns each
 * HTTP request into a request file, makes a fresh server engine for it, points that engine at the
 * request and response files through U, runs the test's handle callback and sends the response
 * file back. Every engine it makes is kept in a list the asserts read afterwards, and one test
 * reads a request file directly with no host or client.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// AS4 behind the licence check: the async As4client's engine (AsyncAs4ClientEngine) talks to the async
	/// As4server's engine (AsyncAs4ServerEngine) over 127.0.0.1. A small host in the test takes each HTTP request,
	/// hands it to a server engine as a request file and sends back the response file it writes.
	/// </summary>
	public class As4Tests {
		private const string Service = "urn:test:service";

		/// <summary>
		/// Both PFX files from AsTestCerts use the password "pw".
		/// </summary>
		private static No Key(byte[] pfx) { return new No(3, pfx, "pw", "*"); }

		/// <summary>A client signing with the sender's key, encrypting for the receiver and checking the receiver's signatures.</summary>
		internal static AsyncAs4ClientEngine Client(int port) {
			AsyncAs4ClientEngine client = new AsyncAs4ClientEngine(null, new object());
			client.gF("http://127.0.0.1:" + port + "/as4");
			client.vy(Key(AsTestCerts.SenderPfx));
			client.lO(new No(AsTestCerts.ReceiverDer));
			client.Gn().Add(new No(AsTestCerts.ReceiverDer));
			// The sender name takes the ebMS 3 initiator role URI and the receiver name the
			// responder one; the pull test gives the server these the other way round.
			client.vq(new Jee("org:sender", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/initiator"));
			client.vJ(new Jee("org:receiver", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/responder"));
			client.vc(Key(AsTestCerts.SenderPfx));
			client.vD(Service);
			client.vP("urn:test:deliver");
			return client;
		}

		private static JeP Payload(string xml) {
			return new JeP(Encoding.UTF8.GetBytes(xml), "application/xml");
		}

		/// <summary>A server decrypting and signing with the receiver's key and checking the sender's signatures.</summary>
		private static AsyncAs4ServerEngine Server(string folder) {
			AsyncAs4ServerEngine server = new AsyncAs4ServerEngine(null, new object());
			server.vc(Key(AsTestCerts.ReceiverPfx));
			server.vy(Key(AsTestCerts.ReceiverPfx));
			server.lO(new No(AsTestCerts.SenderDer));
			server.Gn().Add(new No(AsTestCerts.SenderDer));
			server.On(folder);
			return server;
		}

		/// <summary>
		/// A host whose request (changed by change, when given) goes to a new server engine as a
		/// request file; handle makes the engine answer, and the response file it writes is sent back.
		/// </summary>
		internal static SyncAsTests.Host Host(string folder, List<AsyncAs4ServerEngine> servers, Func<AsyncAs4ServerEngine, Task> handle, Func<byte[], byte[]> change = null) {
			// Runs once per HTTP request and must return synchronously, so every async engine call
			// below is waited on with GetResult.
			return new SyncAsTests.Host((headers, body) => {
				// The change is made before the file is written, so the engine reads the altered
				// bytes.
				if (change != null) body = change(body);
				// A new GUID per request keeps request files apart in the shared folder; the
				// response file name is the request name plus ".rsp".
				string request = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".req"), response = request + ".rsp";
				// The file holds the headers as ASCII, then CRLF, then the body bytes unchanged.
				File.WriteAllBytes(request, Encoding.ASCII.GetBytes(headers + "\r\n").Concat(body).ToArray());
				AsyncAs4ServerEngine server = Server(folder);
				// Kept in request order, so servers[0] is the engine that handled the first
				// request.
				servers.Add(server);
				server.U("RequestFile=" + request).GetAwaiter().GetResult();
				server.U("responseToFile=" + response).GetAwaiter().GetResult();
				// If handle throws, GetResult rethrows here and the response file is never read.
				handle(server).GetAwaiter().GetResult();
				return RnifTests.ReplyFile(File.ReadAllBytes(response));
			});
		}

		internal static string Folder() {
			// Each call makes a new folder under the temp path, so tests share no request or
			// payload files.
			string folder = Path.Combine(Path.GetTempPath(), "as4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public async Task PushedSignedEncryptedMessageIsDeliveredAndReceiptedSigned() {
			List<AsyncAs4ServerEngine> servers = new List<AsyncAs4ServerEngine>();
			using (SyncAsTests.Host host = Host(Folder(), servers, async server => {
				await server.q();
				await server.B();
			})) {
				AsyncAs4ClientEngine client = Client(host.Port);
				client.GA().Add(new JeP(Encoding.UTF8.GetBytes("<Order><Id>42</Id></Order>"), "application/xml"));
				await client.n();
				host.Dispose();
				// Error is checked only after the host is disposed.
				Assert.Null(host.Error);
				// One request is made, so servers[0] is the engine that got the message.
				AsyncAs4ServerEngine received = servers[0];
				Assert.True(received.hjt.Oj());
				Assert.True(received.hjt.Oc());
				Assert.Equal(Service, received.wB());
				Assert.Equal("<Order><Id>42</Id></Order>", File.ReadAllText(((JeP)received.GA()[0]).u()));
				Assert.Equal(client.Gc(), received.Gc());
				Assert.True(client.hjt.Oj());
				Assert.Contains("Receipt", client.wG().n());
			}
		}

		[Fact]
		public async Task CompressedXmlPayloadArrivesWhole() {
			List<AsyncAs4ServerEngine> servers = new List<AsyncAs4ServerEngine>();
			using (SyncAsTests.Host host = Host(Folder(), servers, async server => {
				await server.q();
				await server.B();
			})) {
				// The payload comes from a file in a second new folder rather than from bytes in
				// memory.
				string file = Path.Combine(Folder(), "order.xml");
				File.WriteAllText(file, "<Order><Id>44</Id></Order>");
				AsyncAs4ClientEngine client = Client(host.Port);
				client.vS(1);
				client.lI(false);
				client.GA().Add(new JeP(file, "application/xml"));
				await client.n();
				host.Dispose();
				Assert.Null(host.Error);
				// The text is read back from the file path the server's first payload gives
				// through u.
				Assert.Equal("<Order><Id>44</Id></Order>", File.ReadAllText(((JeP)servers[0].GA()[0]).u()));
			}
		}

		[Fact]
		public async Task PulledMessageComesBackSignedAndEncrypted() {
			List<AsyncAs4ServerEngine> servers = new List<AsyncAs4ServerEngine>();
			using (SyncAsTests.Host host = Host(Folder(), servers, async server => {
				await server.q();
				// Roles are reversed here: the server side names org:receiver as initiator and
				// org:sender as responder.
				server.vq(new Jee("org:receiver", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/initiator"));
				server.vJ(new Jee("org:sender", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/responder"));
				server.vD(Service);
				server.vP("urn:test:waiting");
				// The invoice is added before B is awaited.
				server.GA().Add(Payload("<Invoice>7</Invoice>"));
				await server.B();
			})) {
				AsyncAs4ClientEngine client = Client(host.Port);
				// The client calls i rather than n; wk must then give the server's
				// "urn:test:waiting" and the first payload's bytes must be the invoice.
				await client.i();
				host.Dispose();
				Assert.Null(host.Error);
				Assert.True(servers[0].hjt.Oj());
				Assert.True(client.hjt.Oj());
				Assert.True(client.hjt.Oc());
				Assert.Equal("urn:test:waiting", client.wk());
				Assert.Equal("<Invoice>7</Invoice>", Encoding.UTF8.GetString(((JeP)client.GA()[0]).j()));
			}
		}

		[Fact]
		public async Task SignalWithOnlyMessageInfoIsRead() {
			string folder = Folder(), request = Path.Combine(folder, "request.txt");
			// The request file holds SyncAs4Tests.InfoOnlySignal and the engine reads it straight
			// from disk.
			File.WriteAllText(request, SyncAs4Tests.InfoOnlySignal);
			AsyncAs4ServerEngine server = Server(folder);
			await server.U("RequestFile=" + request);
			await server.q();
			Assert.Empty(server.GA());
		}

		[Fact]
		public async Task ChangedSignatureIsRefusedWithAnEbmsError() {
			List<AsyncAs4ServerEngine> servers = new List<AsyncAs4ServerEngine>();
			using (SyncAsTests.Host host = Host(Folder(), servers, async server => {
				// q is expected to throw Jqo on the altered signature; catching it lets B still
				// run, so a response file exists for the host to send back.
				try {
					await server.q();
				} catch (Jqo) {
				}
				await server.B();
			}, body => {
				string text = Encoding.GetEncoding(28591).GetString(body);
				// 19 is the length of "<ds:SignatureValue>", so at indexes the first character of
				// the value; if the tag starts at 100, at is 119.
				int at = text.IndexOf("<ds:SignatureValue>", StringComparison.Ordinal) + 19;
				// The character becomes 'B' if it was 'A' and 'A' otherwise, so it always differs;
				// ISO-8859-1 (code page 28591) maps each byte to one char and back, so no other
				// byte changes.
				return Encoding.GetEncoding(28591).GetBytes(text.Substring(0, at) + (text[at] == 'A' ? 'B' : 'A') + text.Substring(at + 1));
			})) {
				AsyncAs4ClientEngine client = Client(host.Port);
				client.GA().Add(Payload("<Order><Id>43</Id></Order>"));
				// The client's failure is a Jqo whose message carries the server's EBMS:0101 code.
				Jqo refused = await Assert.ThrowsAsync<Jqo>(() => client.n());
				host.Dispose();
				Assert.Null(host.Error);
				Assert.Contains("EBMS:0101", refused.Message);
				Assert.False(servers[0].hjt.Oj());
				// The server's first Gx entry is a JeJ whose Y and t give the code and
				// FailedAuthentication.
				JeJ error = (JeJ)servers[0].Gx()[0];
				Assert.Equal("EBMS:0101", error.Y());
				Assert.Equal("FailedAuthentication", error.t());
			}
		}
	}
}
