using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// AS4 behind the licence check: the async As4client's engine (JJd) talks to the async
	/// As4server's engine (JJg) over 127.0.0.1. A small host in the test takes each HTTP request,
	/// hands it to a server engine as a request file and sends back the response file it writes.
	/// </summary>
	public class As4Tests {
		private const string Service = "urn:test:service";

		private static No Key(byte[] pfx) { return new No(3, pfx, "pw", "*"); }

		/// <summary>A client signing with the sender's key, encrypting for the receiver and checking the receiver's signatures.</summary>
		private static JJd Client(int port) {
			JJd client = new JJd(null, new object());
			client.gF("http://127.0.0.1:" + port + "/as4");
			client.vy(Key(AsTestCerts.SenderPfx));
			client.lO(new No(AsTestCerts.ReceiverDer));
			client.Gn().Add(new No(AsTestCerts.ReceiverDer));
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
		private static JJg Server(string folder) {
			JJg server = new JJg(null, new object());
			server.vc(Key(AsTestCerts.ReceiverPfx));
			server.vy(Key(AsTestCerts.ReceiverPfx));
			server.lO(new No(AsTestCerts.SenderDer));
			server.Gn().Add(new No(AsTestCerts.SenderDer));
			server.On(folder);
			return server;
		}

		/// <summary>
		/// Serves HTTP requests on its own thread: the headers and body of each go to a request
		/// file for a new server engine, which handles it (handle); the response file it writes is
		/// sent back.
		/// </summary>
		private sealed class Host : IDisposable {
			private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			private readonly string folder;
			private readonly Func<JJg, Task>[] handlers;
			private readonly Thread thread;
			public Func<byte[], byte[]> Change = body => body;
			public readonly List<JJg> Servers = new List<JJg>();
			public Exception Error;
			public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

			public Host(string folder, params Func<JJg, Task>[] handlers) {
				this.folder = folder;
				this.handlers = handlers;
				listener.Start();
				thread = new Thread(Run);
				thread.Start();
			}

			private void Run() {
				try {
					foreach (Func<JJg, Task> handle in handlers) Serve(handle);
				} catch (Exception ex) {
					Error = ex;
				}
			}

			private void Serve(Func<JJg, Task> handle) {
				using (TcpClient connection = listener.AcceptTcpClient())
				using (NetworkStream stream = connection.GetStream()) {
					MemoryStream head = new MemoryStream();
					while (!EndsWith(head, "\r\n\r\n")) {
						int b = stream.ReadByte();
						if (b < 0) throw new IOException("request ended early");
						head.WriteByte((byte)b);
					}
					string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					int length = 0;
					StringBuilder headers = new StringBuilder();
					for (int i = 1; i < lines.Length; i++) {
						headers.Append(lines[i]).Append("\r\n");
						if (lines[i].StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(lines[i].Substring(15).Trim());
					}
					byte[] body = new byte[length];
					for (int read = 0; read < length; ) read += stream.Read(body, read, length - read);
					body = Change(body);
					string request = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".req");
					string response = request + ".rsp";
					using (FileStream file = File.Create(request)) {
						byte[] text = Encoding.ASCII.GetBytes(headers + "\r\n");
						file.Write(text, 0, text.Length);
						file.Write(body, 0, body.Length);
					}
					JJg server = Server(folder);
					Servers.Add(server);
					server.U("RequestFile=" + request).GetAwaiter().GetResult();
					server.U("responseToFile=" + response).GetAwaiter().GetResult();
					handle(server).GetAwaiter().GetResult();
					byte[] status = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n");
					stream.Write(status, 0, status.Length);
					byte[] reply = File.ReadAllBytes(response);
					stream.Write(reply, 0, reply.Length);
				}
			}

			public void Dispose() {
				listener.Stop();
				thread.Join(10000);
			}
		}

		private static bool EndsWith(MemoryStream data, string text) {
			if (data.Length < text.Length) return false;
			byte[] bytes = data.ToArray();
			return Encoding.ASCII.GetString(bytes, bytes.Length - text.Length, text.Length) == text;
		}

		private static string Folder() {
			string folder = Path.Combine(Path.GetTempPath(), "as4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public async Task PushedSignedEncryptedMessageIsDeliveredAndReceiptedSigned() {
			string folder = Folder();
			using (Host host = new Host(folder, async server => {
				await server.q();
				await server.B();
			})) {
				JJd client = Client(host.Port);
				client.GA().Add(new JeP(Encoding.UTF8.GetBytes("<Order><Id>42</Id></Order>"), "application/xml"));
				await client.n();
				host.Dispose();
				Assert.Null(host.Error);
				JJg received = host.Servers[0];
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
		public async Task PulledMessageComesBackSignedAndEncrypted() {
			using (Host host = new Host(Folder(), async server => {
				await server.q();
				server.vq(new Jee("org:receiver", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/initiator"));
				server.vJ(new Jee("org:sender", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/responder"));
				server.vD(Service);
				server.vP("urn:test:waiting");
				server.GA().Add(Payload("<Invoice>7</Invoice>"));
				await server.B();
			})) {
				JJd client = Client(host.Port);
				await client.i();
				host.Dispose();
				Assert.Null(host.Error);
				Assert.True(host.Servers[0].hjt.Oj());
				Assert.True(client.hjt.Oj());
				Assert.True(client.hjt.Oc());
				Assert.Equal("urn:test:waiting", client.wk());
				Assert.Equal("<Invoice>7</Invoice>", Encoding.UTF8.GetString(((JeP)client.GA()[0]).j()));
			}
		}

		[Fact]
		public async Task ChangedSignatureIsRefusedWithAnEbmsError() {
			using (Host host = new Host(Folder(), async server => {
				try {
					await server.q();
				} catch (Jqo) {
				}
				await server.B();
			})) {
				host.Change = body => {
					string text = Encoding.GetEncoding(28591).GetString(body);
					int at = text.IndexOf("<ds:SignatureValue>", StringComparison.Ordinal) + 19;
					return Encoding.GetEncoding(28591).GetBytes(text.Substring(0, at) + (text[at] == 'A' ? 'B' : 'A') + text.Substring(at + 1));
				};
				JJd client = Client(host.Port);
				client.GA().Add(Payload("<Order><Id>43</Id></Order>"));
				Jqo refused = await Assert.ThrowsAsync<Jqo>(() => client.n());
				host.Dispose();
				Assert.Null(host.Error);
				Assert.Contains("EBMS:0101", refused.Message);
				Assert.False(host.Servers[0].hjt.Oj());
				JeJ error = (JeJ)host.Servers[0].Gx()[0];
				Assert.Equal("EBMS:0101", error.Y());
				Assert.Equal("FailedAuthentication", error.t());
			}
		}
	}
}
