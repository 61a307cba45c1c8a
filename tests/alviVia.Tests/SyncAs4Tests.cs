using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// AS4 of the sync tree, behind the licence check: the sync client engine (AS4ClientI) posts to
	/// the engine the sync As4server creates (AS4ServerI) over 127.0.0.1, and each family's client to the
	/// other family's server engine. The test's host hands the request to the server engine as a
	/// request file and sends back the response file it writes. The sync canonical XML is checked
	/// against .NET's C14N transforms.
	/// </summary>
	public class SyncAs4Tests {
		private static etP Key(byte[] pfx) { return new etP(3, pfx, "pw", "*"); }

		/// <summary>An envelope with several prefixes (x declared and never used), a default namespace, attributes, and a carriage return and references to an ampersand and a less-than sign and a bare greater-than sign in text, and a processing instruction with two spaces in its data before and after a question mark.</summary>
		internal const string Envelope = "<s:Envelope xmlns:s=\"urn:s\" xmlns:eb=\"urn:eb\" xmlns:u=\"urn:u\" xmlns:x=\"urn:x\" xmlns=\"urn:d\">"
			+ "<s:Header><eb:Messaging u:Id=\"m\" s:mustUnderstand=\"true\" a=\"1\"><eb:Info>i&#xD;&#38;&#60;></eb:Info></eb:Messaging></s:Header>"
			+ "<s:Body u:Id=\"b\"><Order xmlns=\"urn:o\" id=\"7\"><Line/><?pi one  two? three  four?></Order></s:Body></s:Envelope>";

		/// <summary>
		/// Checks a canonicalizer (envelope, transform URI and InclusiveNamespaces PrefixList in,
		/// canonical text out) against .NET's exclusive (without and with a PrefixList) and inclusive
		/// C14N transforms on Envelope.
		/// </summary>
		internal static void AssertCanonicalAsDotNet(Func<string, string, string, string> canonicalize) {
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			document.LoadXml(Envelope);
			foreach (Transform transform in new Transform[] { new XmlDsigExcC14NTransform(), new XmlDsigExcC14NTransform(false, "x #default"), new XmlDsigC14NTransform() }) {
				transform.LoadInput(document);
				string prefixes = transform is XmlDsigExcC14NTransform ? ((XmlDsigExcC14NTransform)transform).InclusiveNamespacesPrefixList ?? "" : "";
				using (StreamReader reader = new StreamReader((Stream)transform.GetOutput(typeof(Stream)), new UTF8Encoding(false)))
					Assert.Equal(reader.ReadToEnd(), canonicalize(Envelope, transform.Algorithm, prefixes));
			}
		}

		/// <summary>The sync pipe (BxP.E -> BBv -> SyncXmlCanonicalizer) and the async one (JMa.n -> JLg -> AsyncXmlCanonicalizer) on Envelope.</summary>
		[Fact]
		public void CanonicalFormsAreThoseOfDotNet() {
			AssertCanonicalAsDotNet((document, transform, prefixes) => BxP.E(document, "", transform, prefixes));
			AssertCanonicalAsDotNet((document, transform, prefixes) => JMa.n(document, "", transform, prefixes));
		}

		/// <summary>Exclusive canonical XML with inclusive prefixes on elements that render no namespace of their own, in both pipes.</summary>
		[Fact]
		public void InclusivePrefixesOfElementsRenderingNothingElse() {
			string exc = new XmlDsigExcC14NTransform().Algorithm;
			string document = "<p:a xmlns:p=\"urn:p\"><p:b xmlns=\"urn:d\"><c/></p:b></p:a>";
			string inner = "<s:E xmlns:s=\"urn:s\"><s:B><D><s:X/></D></s:B></s:E>";
			Assert.Equal("<p:a xmlns:p=\"urn:p\"><p:b xmlns=\"urn:d\"><c></c></p:b></p:a>", BxP.E(document, "", exc, "#default"));
			Assert.Equal("<p:a xmlns:p=\"urn:p\"><p:b xmlns=\"urn:d\"><c></c></p:b></p:a>", JMa.n(document, "", exc, "#default"));
			Assert.Equal("<D xmlns:s=\"urn:s\"><s:X></s:X></D>", BxP.E(inner, "/E/B/D", exc, "s"));
			Assert.Equal("<D xmlns:s=\"urn:s\"><s:X></s:X></D>", JMa.n(inner, "/E/B/D", exc, "s"));
		}

		/// <summary>A character reference in text above U+00FF, which the canonical text (one byte a char) cannot hold, is kept as written alike in hex and decimal, not cut to its low byte, in both pipes.</summary>
		[Fact]
		public void CharacterReferencesAboveLatin1AreKeptAsWritten() {
			string document = "<a>&#233;&#xE9;&#8364;&#x20AC;</a>", c14n = new XmlDsigC14NTransform().Algorithm;
			Assert.Equal("<a>\u00E9\u00E9&#8364;&#x20AC;</a>", BxP.E(document, "", c14n, ""));
			Assert.Equal("<a>\u00E9\u00E9&#8364;&#x20AC;</a>", JMa.n(document, "", c14n, ""));
		}

		/// <summary>A path whose first step has a position counts that step's namesakes among the root's children, in both pipes.</summary>
		[Fact]
		public void FirstStepPositionCountsItsOwnName() {
			string document = "<r><a>1</a><b/><a>2</a></r>", c14n = new XmlDsigC14NTransform().Algorithm;
			Assert.Equal("<a>2</a>", BxP.E(document, "/a[2]", c14n, ""));
			Assert.Equal("<a>2</a>", JMa.n(document, "/a[2]", c14n, ""));
		}

		/// <summary>An unsigned, unencrypted message with a timestamp keeps its Security header, in both trees.</summary>
		[Fact]
		public async Task TimestampWithoutCertificatesIsSent() {
			BxM message = new BxM(null, new object());
			message.ej(As4Tests.Folder());
			message.fn(300);
			message.of();
			Assert.Contains(":Timestamp", message.TO("RootSoapContent"));
			JwP twin = new JwP(null, new object());
			twin.pp(As4Tests.Folder());
			twin.gy(300);
			await twin.OP();
			Assert.Contains(":Timestamp", await twin.U("RootSoapContent"));
		}

		/// <summary>A SOAP 1.1 username token's Security header names its actor with the actor attribute, in both trees.</summary>
		[Fact]
		public async Task Soap11SecurityHeaderNamesItsActor() {
			BxM message = new BxM(null, new object());
			message.ej(As4Tests.Folder());
			message.et(1);
			message.vg("ebms");
			message.vt("user");
			message.vu("pw");
			message.of();
			Assert.Contains(":actor=\"ebms\"", message.TO("RootSoapContent"));
			JwP twin = new JwP(null, new object());
			twin.pp(As4Tests.Folder());
			twin.pR(1);
			twin.pu("ebms");
			twin.pa("user");
			twin.px("pw");
			await twin.OP();
			Assert.Contains(":actor=\"ebms\"", await twin.U("RootSoapContent"));
		}

		/// <summary>A sync server engine decrypting and signing with the receiver's key and checking the sender's signatures.</summary>
		private static AS4ServerI Server(string folder) {
			AS4ServerI server = new AS4ServerI(null, new object());
			server.Pn(Key(AsTestCerts.ReceiverPfx));
			server.PV(Key(AsTestCerts.ReceiverPfx));
			server.Gk(new etP(AsTestCerts.SenderDer));
			server.af().Add(new etP(AsTestCerts.SenderDer));
			server.fj(folder);
			return server;
		}

		/// <summary>A host handing the request (changed by change, when given) to server as a request file and sending back the response file it writes.</summary>
		private static SyncAsTests.Host Host(string folder, AS4ServerI server, Func<byte[], byte[]> change = null) {
			return new SyncAsTests.Host((headers, body) => {
				if (change != null) body = change(body);
				string request = Path.Combine(folder, "request.txt"), response = request + ".rsp";
				File.WriteAllBytes(request, Encoding.ASCII.GetBytes(headers + "\r\n").Concat(body).ToArray());
				server.TO("RequestFile=" + request);
				server.TO("responseToFile=" + response);
				server.a();
				server.L();
				return RnifTests.ReplyFile(File.ReadAllBytes(response));
			});
		}

		/// <summary>A sync client engine signing with the sender's key, encrypting for the receiver and checking the receiver's signatures.</summary>
		private static AS4ClientI Client(int port, string payload) {
			AS4ClientI client = new AS4ClientI(null, new object());
			client.Rj("http://127.0.0.1:" + port + "/as4");
			client.PV(Key(AsTestCerts.SenderPfx));
			client.Pn(Key(AsTestCerts.SenderPfx));
			client.Gk(new etP(AsTestCerts.ReceiverDer));
			client.af().Add(new etP(AsTestCerts.ReceiverDer));
			client.ac().o("org:sender", "");
			client.aE().o("org:receiver", "");
			client.Pw("urn:test:service");
			client.Pq("urn:test:deliver");
			client.aZ().Add(new BdM(Encoding.UTF8.GetBytes(payload), "application/xml"));
			return client;
		}

		private static void AssertDelivered(AS4ServerI server, string payload) {
			Assert.True(server.xS().oE());
			Assert.True(server.xS().oL());
			Assert.Equal("urn:test:service", server.NE());
			Assert.Equal(payload, File.ReadAllText(((BdM)server.aZ()[0]).E()));
		}

		[Fact]
		public void PushedSignedEncryptedMessageIsDeliveredAndReceiptedSigned() {
			string folder = As4Tests.Folder();
			AS4ServerI server = Server(folder);
			using (SyncAsTests.Host host = Host(folder, server)) {
				AS4ClientI client = Client(host.Port, "<Order><Id>44</Id></Order>");
				client.PostRequest();
				host.Dispose();
				Assert.Null(host.Error);
				AssertDelivered(server, "<Order><Id>44</Id></Order>");
				Assert.Equal(client.Na(), server.Na());
				Assert.True(client.xS().oE());
				Assert.Contains("Receipt", client.Ng().n());
			}
		}

		/// <summary>The request with the text from after the first start to the next end blanked out (kept as long, so its lengths hold).</summary>
		private static byte[] Blank(byte[] body, string start, string end) {
			string text = Encoding.GetEncoding(28591).GetString(body);
			int from = text.IndexOf(start, StringComparison.Ordinal) + start.Length, to = text.IndexOf(end, from, StringComparison.Ordinal);
			return Encoding.GetEncoding(28591).GetBytes(text.Substring(0, from) + new string(' ', to - from) + text.Substring(to));
		}

		/// <summary>A push whose signature carries no key info is verified with the sender's certificate the server engine holds.</summary>
		[Fact]
		public void SignatureWithoutKeyInfoIsVerifiedWithTheHeldCertificate() {
			string folder = As4Tests.Folder();
			AS4ServerI server = Server(folder);
			using (SyncAsTests.Host host = Host(folder, server, body => Blank(body, "</ds:SignatureValue>", "</ds:Signature>"))) {
				AS4ClientI client = Client(host.Port, "<Order><Id>47</Id></Order>");
				client.PostRequest();
				host.Dispose();
				Assert.Null(host.Error);
				AssertDelivered(server, "<Order><Id>47</Id></Order>");
			}
		}

		/// <summary>A push whose encrypted key carries no key info is decrypted with the receiver's key the server engine holds.</summary>
		[Fact]
		public void EncryptedKeyWithoutKeyInfoIsDecryptedWithTheHeldKey() {
			string folder = As4Tests.Folder();
			AS4ServerI server = Server(folder);
			using (SyncAsTests.Host host = Host(folder, server, body => Blank(body, "</xenc:EncryptionMethod>", "<xenc:CipherData>"))) {
				AS4ClientI client = Client(host.Port, "<Order><Id>48</Id></Order>");
				client.PostRequest();
				host.Dispose();
				Assert.Null(host.Error);
				AssertDelivered(server, "<Order><Id>48</Id></Order>");
			}
		}

		/// <summary>A signal message holding only MessageInfo (no Receipt, Error or PullRequest).</summary>
		internal const string InfoOnlySignal = "Content-Type: application/soap+xml\r\n\r\n"
			+ "<S12:Envelope xmlns:S12=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:eb=\"http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/\">"
			+ "<S12:Header><eb:Messaging S12:mustUnderstand=\"true\"><eb:SignalMessage><eb:MessageInfo><eb:Timestamp>2024-01-01T00:00:00Z</eb:Timestamp>"
			+ "<eb:MessageId>info-only@test</eb:MessageId></eb:MessageInfo></eb:SignalMessage></eb:Messaging></S12:Header><S12:Body/></S12:Envelope>";

		[Fact]
		public void SignalWithOnlyMessageInfoIsRead() {
			string folder = As4Tests.Folder(), request = Path.Combine(folder, "request.txt");
			File.WriteAllText(request, InfoOnlySignal);
			AS4ServerI server = Server(folder);
			server.TO("RequestFile=" + request);
			server.a();
			Assert.Empty(server.aZ());
		}

		/// <summary>The async client engine's signed, encrypted push is verified by the sync server engine, whose signed receipt the client verifies.</summary>
		[Fact]
		public async Task AsyncClientsPushIsVerifiedAndReceiptedBySyncServer() {
			string folder = As4Tests.Folder();
			AS4ServerI server = Server(folder);
			using (SyncAsTests.Host host = Host(folder, server)) {
				AsyncAs4ClientEngine client = As4Tests.Client(host.Port);
				client.GA().Add(new JeP(Encoding.UTF8.GetBytes("<Order><Id>45</Id></Order>"), "application/xml"));
				await client.n();
				host.Dispose();
				Assert.Null(host.Error);
				AssertDelivered(server, "<Order><Id>45</Id></Order>");
				Assert.Equal(client.Gc(), server.Na());
				Assert.True(client.hjt.Oj());
				Assert.Contains("Receipt", client.wG().n());
			}
		}

		/// <summary>The sync client engine's signed, encrypted push is verified by the async server engine, whose signed receipt the client verifies.</summary>
		[Fact]
		public void SyncClientsPushIsVerifiedAndReceiptedByAsyncServer() {
			List<AsyncAs4ServerEngine> servers = new List<AsyncAs4ServerEngine>();
			using (SyncAsTests.Host host = As4Tests.Host(As4Tests.Folder(), servers, async server => {
				await server.q();
				await server.B();
			})) {
				AS4ClientI client = Client(host.Port, "<Order><Id>46</Id></Order>");
				client.PostRequest();
				host.Dispose();
				Assert.Null(host.Error);
				Assert.True(servers[0].hjt.Oj());
				Assert.True(servers[0].hjt.Oc());
				Assert.Equal("urn:test:service", servers[0].wB());
				Assert.Equal("<Order><Id>46</Id></Order>", File.ReadAllText(((JeP)servers[0].GA()[0]).u()));
				Assert.Equal(client.Na(), servers[0].Gc());
				Assert.True(client.xS().oE());
				Assert.Contains("Receipt", client.Ng().n());
			}
		}
	}
}
