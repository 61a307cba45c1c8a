using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// AS4 of the sync tree, behind the licence check: the sync client engine (AS4ClientI) posts to
	/// the engine the sync As4server creates (Bwi) over 127.0.0.1. The test's listener hands the
	/// request to the server engine as a request file and sends back the response file it writes.
	/// </summary>
	public class SyncAs4Tests {
		private static etP Key(byte[] pfx) { return new etP(3, pfx, "pw", "*"); }

		[Fact]
		public void PushedSignedEncryptedMessageIsDeliveredAndReceiptedSigned() {
			string folder = Path.Combine(Path.GetTempPath(), "sync-as4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Bwi server = new Bwi(null, new object());
			server.Pn(Key(AsTestCerts.ReceiverPfx));
			server.PV(Key(AsTestCerts.ReceiverPfx));
			server.Gk(new etP(AsTestCerts.SenderDer));
			server.af().Add(new etP(AsTestCerts.SenderDer));
			server.fj(folder);
			Exception hostError = null;
			Thread host = new Thread(() => {
				try {
					using (TcpClient connection = listener.AcceptTcpClient())
					using (NetworkStream stream = connection.GetStream()) {
						string request = Path.Combine(folder, "request.txt"), response = request + ".rsp";
						File.WriteAllBytes(request, ReadRequest(stream));
						server.TO("RequestFile=" + request);
						server.TO("responseToFile=" + response);
						server.a();
						server.L();
						byte[] status = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n");
						stream.Write(status, 0, status.Length);
						byte[] reply = File.ReadAllBytes(response);
						stream.Write(reply, 0, reply.Length);
					}
				} catch (Exception ex) {
					hostError = ex;
				}
			});
			host.Start();

			AS4ClientI client = new AS4ClientI(null, new object());
			client.Rj("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/as4");
			client.PV(Key(AsTestCerts.SenderPfx));
			client.Pn(Key(AsTestCerts.SenderPfx));
			client.Gk(new etP(AsTestCerts.ReceiverDer));
			client.af().Add(new etP(AsTestCerts.ReceiverDer));
			client.ac().o("org:sender", "");
			client.aE().o("org:receiver", "");
			client.Pw("urn:test:service");
			client.Pq("urn:test:deliver");
			client.aZ().Add(new BdM(Encoding.UTF8.GetBytes("<Order><Id>44</Id></Order>"), "application/xml"));
			try {
				client.PostRequest();
			} finally {
				listener.Stop();
				host.Join(10000);
			}
			Assert.Null(hostError);
			Assert.True(server.xS().oE());
			Assert.True(server.xS().oL());
			Assert.Equal("urn:test:service", server.NE());
			Assert.Equal("<Order><Id>44</Id></Order>", File.ReadAllText(((BdM)server.aZ()[0]).E()));
			Assert.Equal(client.Na(), server.Na());
			Assert.True(client.xS().oE());
			Assert.Contains("Receipt", client.Ng().n());
		}

		/// <summary>The request's header lines (without the request line), an empty line, and its body.</summary>
		private static byte[] ReadRequest(NetworkStream stream) {
			MemoryStream head = new MemoryStream();
			while (head.Length < 4 || Encoding.ASCII.GetString(head.ToArray(), (int)head.Length - 4, 4) != "\r\n\r\n") {
				int b = stream.ReadByte();
				if (b < 0) throw new IOException("request ended early");
				head.WriteByte((byte)b);
			}
			string text = Encoding.ASCII.GetString(head.ToArray());
			string headers = text.Substring(text.IndexOf("\r\n", StringComparison.Ordinal) + 2);
			int length = 0;
			foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
			byte[] body = new byte[length];
			for (int read = 0; read < length; ) read += stream.Read(body, read, length - read);
			MemoryStream all = new MemoryStream();
			byte[] start = Encoding.ASCII.GetBytes(headers);
			all.Write(start, 0, start.Length);
			all.Write(body, 0, body.Length);
			return all.ToArray();
		}
	}
}
